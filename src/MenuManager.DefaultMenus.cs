/*
 * Builds the default menus and toolbars for the main form's toolbars manager from three
 * description tables. The first table holds thirteen named categories of tool definitions: a key,
 * an Infragistics tool class, a shortcut and optional icon paths. The second lists the contents of
 * every popup menu, and the third lists the contents of each toolbar; both name tools by the same
 * key strings. All three tables go to AddToolbarItems inside one BeginUpdate/EndUpdate pair. After
 * that, individual tools are fetched back by key to set localized captions, display styles and
 * dock positions. The order matters: the tables must be complete before AddToolbarItems runs, and
 * every lookup by key comes after it, because those lookups expect the tools and toolbars to exist
 * by then.
 */
namespace SeqEdit
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    
    public partial class MenuManager
    {
        /// <summary>
        /// Keys are what tie this method together. A tool is declared once in a category, named
        /// again by the same string in popupInfos or toolbarInfos, and looked up once more through
        /// toolbarsManager.Tools or Toolbars for extra settings. Renaming a key therefore means
        /// changing every one of those places at the same time. A tool can be placed in any number
        /// of popups or toolbars, but it is declared only once.
        /// </summary>
        public void CreateDefaultGlobalToolbarsAndMenus()
        {
            // Every later change goes into this one manager, which the main form owns. The method
            // builds only description lists locally and creates no toolbars manager of its own.
            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager = MainForm.GetMainForm().toolbarsMgr;
            // This is the single list that collects every category. Each variable named like
            // fileCategories or viewCategories further down is just another reference to this same
            // list, not a copy. As a result the categories are stored in the order their Add calls
            // run: File, Top Level, Window, Execute, Debug, Configure, Tools, View, Edit, Help,
            // Source Control, Sequence Hierarchy, Analyzer, thirteen in all.
            List<TSMenuCategoryInfo> menuCategoryInfos = new List<TSMenuCategoryInfo>();
            // This is an alias of menuCategoryInfos, so the Add at the end of the File block
            // appends to the shared list.
            List<TSMenuCategoryInfo> fileCategories = menuCategoryInfos;
            // Each category is a name string paired with its item list; the remaining twelve
            // blocks repeat this name-then-items pattern.
            string fileCategoryName = "File";
            // Each TSMenuItemInfo takes, in order: a tool key, the Infragistics tool class to
            // create, a Shortcut, an optional text, an optional .ico path, a second optional .ico
            // path and a flag. Across all categories, the text is set only on EXIT_APP and on the
            // seven entries whose keys end in Loc. The flag is false only on those same seven Loc
            // entries.
            List<TSMenuItemInfo> fileItems = new List<TSMenuItemInfo>();
            // This tool is placed only in WINDOWS_FILES_CONTEXT_MENU, where its instance flag is
            // true; it appears in no main menu.
            fileItems.Add(new TSMenuItemInfo("CommandKind_OpenSequenceFiles", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Login and Logout open the FILE popup. Both have instance flag false there, and
            // neither is placed anywhere else.
            fileItems.Add(new TSMenuItemInfo("CommandKind_Login", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            fileItems.Add(new TSMenuItemInfo("CommandKind_Logout", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+W is bound here. This one tool is placed in three menus: FILE,
            // WINDOWS_FILES_CONTEXT_MENU and WINDOWS_EXECUTIONS_CONTEXT_MENU.
            fileItems.Add(new TSMenuItemInfo("FILE_CLOSE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlW, null, null, null, true));
            // This is a ListTool, not a button, so it shows a list of entries; this method adds no
            // entries to it. In the FILE popup, both it and WORKSPACE_MRU_LIST carry instance flag
            // true.
            fileItems.Add(new TSMenuItemInfo("CommandKind_MRUFiles_Set", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null, null, true));
            // This is the only entry outside the Loc group that passes the fourth text argument.
            // It is the last instance in the FILE popup.
            fileItems.Add(new TSMenuItemInfo("EXIT_APP", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "EXIT", null, null, true));
            // Ctrl+Shift+U is bound here. The tool is placed in the FILE popup with flag true,
            // after the two Loc entries that FILE carries in its middle.
            fileItems.Add(new TSMenuItemInfo("CommandKind_UnloadAllModules", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftU, null, null, null, true));
            // This tool carries a toolbar icon path but is placed only in
            // NO_WORKSPACE_CONTEXT_MENU, beside NEW_WORKSPACE_FILE.
            fileItems.Add(new TSMenuItemInfo("OPEN_WORKSPACE_FILE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\open_workspace.ico", null, true));
            // This tool appears only in the FILE popup, directly after FILE_CLOSE.
            fileItems.Add(new TSMenuItemInfo("CLOSE_WORKSPACE_FILE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+Shift+S is bound here. The tool is placed in the FILE popup and on the STANDARD
            // toolbar; the icon is what the toolbar shows.
            fileItems.Add(new TSMenuItemInfo("SAVE_ALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftS, null, "NI_UIControls\\file_save_all.ico", null, true));
            // Ctrl+S is bound here, and the tool is placed in FILE and on STANDARD, like SAVE_ALL.
            // SAVE_AS_CURRENT below has neither a shortcut nor an icon and appears only in FILE.
            fileItems.Add(new TSMenuItemInfo("SAVE_CURRENT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlS, null, "NI_UIControls\\file_save.ico", null, true));
            fileItems.Add(new TSMenuItemInfo("SAVE_AS_CURRENT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This is a second ListTool, filled outside this method. In the FILE popup it sits
            // between CommandKind_MRUFiles_Set and EXIT_APP, all three with flag true.
            fileItems.Add(new TSMenuItemInfo("WORKSPACE_MRU_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null, null, true));
            // Ctrl+N is bound here. The tool is placed in FILE_NEW_SUBMENU and on the STANDARD
            // toolbar. After AddToolbarItems, only the submenu instance gets a localized caption
            // and a blank small image, so the toolbar placement keeps its shared settings.
            fileItems.Add(new TSMenuItemInfo("CommandKind_Edit_NewSequenceFile", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlN, null, null, null, true));
            // This tool is placed both in FILE_NEW_SUBMENU and in NO_WORKSPACE_CONTEXT_MENU. Only
            // the submenu instance has its caption replaced later.
            fileItems.Add(new TSMenuItemInfo("NEW_WORKSPACE_FILE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // In the FILE popup this carries instance flag true, after CLOSE_WORKSPACE_FILE.
            fileItems.Add(new TSMenuItemInfo("ADD_FILE_TO_WORKSPACE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            fileItems.Add(new TSMenuItemInfo("CommandKind_LockUnlock", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in FILE_NEW_SUBMENU, and its caption there is replaced from
            // the engine's resources after AddToolbarItems.
            fileItems.Add(new TSMenuItemInfo("NEW_ANALYZER_PROJECT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            fileItems.Add(new TSMenuItemInfo("OPEN_ANALYZER_PROJECT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_Analyzer\\OpenProject.ico", null, true));
            // This must stay a PopupMenuTool. After AddToolbarItems, the code casts
            // toolbarsManager.Tools for this key to PopupMenuTool, and an explicit cast to the
            // wrong class throws InvalidCastException. Its three entries come from the
            // FILE_NEW_SUBMENU record in popupInfos.
            fileItems.Add(new TSMenuItemInfo("FILE_NEW_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "new.ico", null, true));
            // Ctrl+O is bound here. The tool is placed in the FILE popup and on the STANDARD
            // toolbar.
            fileItems.Add(new TSMenuItemInfo("FILE_OPEN", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlO, null, "NI_UIControls\\open_seqfile.ico", null, true));
            // This appends File as the first entry of the shared category list.
            fileCategories.Add(new TSMenuCategoryInfo(fileCategoryName, fileItems));
            // This is the same shared list again; Top Level becomes its second category.
            List<TSMenuCategoryInfo> topLevelCategories = menuCategoryInfos;
            string topLevelCategoryName = "Top Level";
            // All nineteen Top Level items are PopupMenuTools, and each has its own record in
            // popupInfos. Ten of them, FILE through EDIT plus SOURCE_CONTROL, are placed on the
            // MAIN_MENU toolbar. The nine whose keys end in CONTEXT_MENU are placed on the
            // CONTEXT_MENUS toolbar, which is hidden at the end of the method.
            List<TSMenuItemInfo> topLevelItems = new List<TSMenuItemInfo>();
            // MAIN_MENU in toolbarInfos lists the menus in a different sequence from this
            // declaration: FILE, EDIT, VIEW, EXECUTE, DEBUG, CONFIGURE, SOURCE_CONTROL, TOOLS,
            // WINDOW, HELP.
            topLevelItems.Add(new TSMenuItemInfo("FILE", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The EXECUTE popup starts with DefaultExeEntryPointLoc and ends with
            // ConfigEntryPointLoc.
            topLevelItems.Add(new TSMenuItemInfo("EXECUTE", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The WINDOW popup ends with WINDOW_LIST. The built-in commands of WINDOW_LIST are
            // hidden later, while this popup's own cascade, tile and close-all buttons remain.
            topLevelItems.Add(new TSMenuItemInfo("WINDOW", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The DEBUG popup nests CommandKind_SetRunModeSubmenu and ANALYZER_SUBMENU, whose
            // contents come from their own popupInfos records.
            topLevelItems.Add(new TSMenuItemInfo("DEBUG", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The CONFIGURE popup lists SEQEDIT_OPTIONS_DLG first, although that tool is declared
            // fifth in the Configure category. Its Loc pair is DefaultConfigEntryPointLoc and
            // ExeEntryPointLoc.
            topLevelItems.Add(new TSMenuItemInfo("CONFIGURE", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The TOOLS popup holds only CommandKind_CustomizeTools and the two Loc entries.
            topLevelItems.Add(new TSMenuItemInfo("TOOLS", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The key HELP also names a toolbar in toolbarInfos. Tools and Toolbars are separate
            // keyed collections in the manager, so toolbarsManager.Toolbars["HELP"] below refers
            // to the toolbar and not to this popup.
            topLevelItems.Add(new TSMenuItemInfo("HELP", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The VIEW popup has 21 instances, most of them pane buttons or nested pane submenus.
            topLevelItems.Add(new TSMenuItemInfo("VIEW", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // The EDIT popup has 20 instances, including the cut, copy, paste, delete and rename
            // tools that the two sequence-file context menus reuse.
            topLevelItems.Add(new TSMenuItemInfo("EDIT", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This is the largest popup, at 25 instances. It mixes edit, run, breakpoint, view and
            // hierarchy tools and nests seven submenus, two of which are the empty
            // CommandKind_Edit_InsertStepsSubmenu and
            // CommandKind_Edit_EncapsulateSelectedStepsSubmenu.
            topLevelItems.Add(new TSMenuItemInfo("SEQFILE_STEPVIEW_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This context menu reuses RunCurrentSequence, the edit tools and the hierarchy tools,
            // and nests SEQFILE_SEQLIST_ADVANCED_SUBMENU and SEQFILE_SEQLIST_COLUMNS_MENU.
            topLevelItems.Add(new TSMenuItemInfo("SEQFILE_SEQLIST_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This context menu nests the breakpoint and run-mode submenus, EXECUTION_VIEW_MENU
            // and the sequence view configurations submenu.
            topLevelItems.Add(new TSMenuItemInfo("EXEC_STEPVIEW_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup is declared here, but its twelve buttons belong to the separate Source
            // Control category; the SOURCE_CONTROL popup record lists them in the same order in
            // which they are declared.
            topLevelItems.Add(new TSMenuItemInfo("SOURCE_CONTROL", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup holds one instance, CALL_STACK_GOTO_SEQUENCE_FILE.
            topLevelItems.Add(new TSMenuItemInfo("CALL_STACK_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup reuses FIND_PREVIOUS, FIND_NEXT and EDIT_COPY from the Edit category,
            // alongside two Find-results-only tools from the View category.
            topLevelItems.Add(new TSMenuItemInfo("FIND_RESULTS_LIST_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup holds two instances: NEW_WORKSPACE_FILE and OPEN_WORKSPACE_FILE.
            topLevelItems.Add(new TSMenuItemInfo("NO_WORKSPACE_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup holds the two run-entry-point buttons, RunCurrentSequence, the hierarchy
            // pair, CommandKind_OpenSequenceFiles and FILE_CLOSE.
            topLevelItems.Add(new TSMenuItemInfo("WINDOWS_FILES_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup holds FILE_CLOSE, CloseCompletedExecutions, GO and the
            // break/terminate/abort commands, both the single and the All forms.
            topLevelItems.Add(new TSMenuItemInfo("WINDOWS_EXECUTIONS_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup has the same three analyzer document pane buttons, in the same order, as
            // VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU.
            topLevelItems.Add(new TSMenuItemInfo("ANALYZER_DOCUMENT_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            topLevelCategories.Add(new TSMenuCategoryInfo(topLevelCategoryName, topLevelItems));
            // This is the same shared list; Window becomes the third category.
            List<TSMenuCategoryInfo> windowCategories = menuCategoryInfos;
            string windowCategoryName = "Window";
            List<TSMenuItemInfo> windowItems = new List<TSMenuItemInfo>();
            // This tool is placed only in the WINDOW popup, with flag true, after CASCADE_WINDOWS
            // and TILE_WINDOWS.
            windowItems.Add(new TSMenuItemInfo("CLOSE_ALL_WINDOWS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+D is bound here. The tool is placed in WINDOW and in
            // WINDOWS_EXECUTIONS_CONTEXT_MENU.
            windowItems.Add(new TSMenuItemInfo("CommandKind_CloseCompletedExecutions", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlD, null, null, null, true));
            // This is the only MdiWindowListTool declared. It must keep this class because, after
            // AddToolbarItems, the code casts it to MdiWindowListTool to hide its built-in
            // commands.
            windowItems.Add(new TSMenuItemInfo("WINDOW_LIST", typeof(Infragistics.Win.UltraWinToolbars.MdiWindowListTool), Shortcut.None, null, null, null, true));
            // CASCADE_WINDOWS and TILE_WINDOWS are placed only in the WINDOW popup. That popup
            // keeps them while the matching commands inside WINDOW_LIST are hidden later.
            windowItems.Add(new TSMenuItemInfo("CASCADE_WINDOWS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            windowItems.Add(new TSMenuItemInfo("TILE_WINDOWS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            windowCategories.Add(new TSMenuCategoryInfo(windowCategoryName, windowItems));
            // This is the same shared list; Execute becomes the fourth category.
            List<TSMenuCategoryInfo> executeCategories = menuCategoryInfos;
            string executeCategoryName = "Execute";
            List<TSMenuItemInfo> executeItems = new List<TSMenuItemInfo>();
            // This tool is placed in EXECUTE, SEQFILE_SEQLIST_CONTEXT_MENU and
            // WINDOWS_FILES_CONTEXT_MENU, with flag true in all three.
            executeItems.Add(new TSMenuItemInfo("CommandKind_RunCurrentSequence", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed in EXECUTE, SEQFILE_STEPVIEW_CONTEXT_MENU and
            // EXEC_STEPVIEW_CONTEXT_MENU, with flag true in each.
            executeItems.Add(new TSMenuItemInfo("CommandKind_RunSelectedSteps", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool has the same three placements as RunSelectedSteps, but with flag false in
            // each.
            executeItems.Add(new TSMenuItemInfo("CommandKind_LoopOnSelectedSteps", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // These four StateButtonTools appear only in the EXECUTE popup. Unlike LOCK_UI_CONFIG
            // and ANALYZER_ANALYZE_BEFORE_RUNNING, none of them has its MenuDisplayStyle set in
            // this method.
            executeItems.Add(new TSMenuItemInfo("CommandKind_BreakOnFirstStep", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            executeItems.Add(new TSMenuItemInfo("CommandKind_BreakOnStepFailure", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            executeItems.Add(new TSMenuItemInfo("CommandKind_BreakOnSequenceFailure", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            executeItems.Add(new TSMenuItemInfo("CommandKind_TracingEnabled", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            // F5 is bound here. The tool is placed only in EXECUTE, with flag true.
            executeItems.Add(new TSMenuItemInfo("CommandKind_Restart", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F5, null, null, null, true));
            // This tool shares its icon file with RUN_SECOND_EXE_ENTRYPT and GO. The two RUN_
            // tools appear only in WINDOWS_FILES_CONTEXT_MENU, and GO appears only in
            // WINDOWS_EXECUTIONS_CONTEXT_MENU.
            executeItems.Add(new TSMenuItemInfo("RUN_FIRST_EXE_ENTRYPT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F5, null, "NI_UIControls\\dbg_run_entrypt.ico", null, true));
            // This is the first of the seven Loc entries: each passes an uppercase text and flag
            // false. ExeEntryPointLoc is placed in eight top-level popups: FILE, WINDOW, DEBUG,
            // CONFIGURE, TOOLS, HELP, VIEW and EDIT.
            executeItems.Add(new TSMenuItemInfo("ExeEntryPointLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "EXE ENTRY PT LOCATION", null, null, false));
            // ConfigEntryPointLoc is also placed in eight popups: the same set as
            // ExeEntryPointLoc, but with EXECUTE in place of CONFIGURE.
            executeItems.Add(new TSMenuItemInfo("ConfigEntryPointLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "CONFIG ENTRY PT LOCATION", null, null, false));
            // This tool is placed once, as the first instance of the EXECUTE popup.
            executeItems.Add(new TSMenuItemInfo("DefaultExeEntryPointLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "DEFAULT EXE ENTRY PT LOCATION", null, null, false));
            // This tool is placed once, inside the CONFIGURE popup.
            executeItems.Add(new TSMenuItemInfo("DefaultConfigEntryPointLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "DEFAULT CONFIG ENTRY PT LOCATION", null, null, false));
            // Each of these two tools is the sole content of its matching UsingEntryPointsSubmenu
            // popup.
            executeItems.Add(new TSMenuItemInfo("RunSelectedStepsUsingEntryPointsLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "RUN SEL STEPS WITH ENTRY PT LOC", null, null, false));
            executeItems.Add(new TSMenuItemInfo("LoopOnSelectedStepsUsingEntryPointsLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "LOOP ON SEL STEPS WITH ENRTY PT LOC", null, null, false));
            // This popup and the loop variant below each contain only their one Loc button. Both
            // are placed in EXECUTE and SEQFILE_STEPVIEW_CONTEXT_MENU, next to the plain run and
            // loop commands.
            executeItems.Add(new TSMenuItemInfo("CommandKind_RunSelectedStepsUsingEntryPointsSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            executeItems.Add(new TSMenuItemInfo("CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // Ctrl+F5 is bound here, with the same icon as RUN_FIRST_EXE_ENTRYPT; the tool follows
            // it in WINDOWS_FILES_CONTEXT_MENU.
            executeItems.Add(new TSMenuItemInfo("RUN_SECOND_EXE_ENTRYPT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlF5, null, "NI_UIControls\\dbg_run_entrypt.ico", null, true));
            // F5 is bound here. The tool is placed only in WINDOWS_EXECUTIONS_CONTEXT_MENU, with
            // flag true.
            executeItems.Add(new TSMenuItemInfo("GO", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F5, null, "NI_UIControls\\dbg_run_entrypt.ico", null, true));
            executeCategories.Add(new TSMenuCategoryInfo(executeCategoryName, executeItems));
            // This is the same shared list; Debug becomes the fifth category.
            List<TSMenuCategoryInfo> debugCategories = menuCategoryInfos;
            string debugCategoryName = "Debug";
            List<TSMenuItemInfo> debugItems = new List<TSMenuItemInfo>();
            // F9 is bound to this StateButtonTool. It is placed in DEBUG and in
            // CommandKind_BreakpointSubmenu, so both menus share one toggle state.
            debugItems.Add(new TSMenuItemInfo("CommandKind_ToggleBreakpoint", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.F9, null, null, null, true));
            // This submenu holds the four RunMode state buttons declared further down. It is
            // placed in DEBUG, SEQFILE_STEPVIEW_CONTEXT_MENU and EXEC_STEPVIEW_CONTEXT_MENU.
            debugItems.Add(new TSMenuItemInfo("CommandKind_SetRunModeSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // F5 is bound here. Resume is placed only in DEBUG, while ResumeAll also appears in
            // WINDOWS_EXECUTIONS_CONTEXT_MENU.
            debugItems.Add(new TSMenuItemInfo("CommandKind_Resume", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F5, null, null, null, true));
            // Step Into, Step Over and Step Out are bound to F8, F10 and Shift+F8, and appear only
            // in DEBUG.
            debugItems.Add(new TSMenuItemInfo("CommandKind_StepInto", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F8, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_StepOver", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F10, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_StepOut", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.ShiftF8, null, null, null, true));
            // This tool is placed in DEBUG with flag false, and in EXEC_STEPVIEW_CONTEXT_MENU with
            // flag true.
            debugItems.Add(new TSMenuItemInfo("CommandKind_SetNextStep", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+F9 is bound here, and Ctrl+Shift+F9 is bound to Terminate on the next line.
            // Both tools are placed in DEBUG and WINDOWS_EXECUTIONS_CONTEXT_MENU.
            debugItems.Add(new TSMenuItemInfo("CommandKind_Break", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlF9, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_Terminate", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftF9, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_Abort", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // The four All variants are placed in DEBUG and in WINDOWS_EXECUTIONS_CONTEXT_MENU. In
            // both menus BreakAll carries flag true and the other three false.
            debugItems.Add(new TSMenuItemInfo("CommandKind_BreakAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_TerminateAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_AbortAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_ResumeAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in DEBUG, with flag true.
            debugItems.Add(new TSMenuItemInfo("CommandKind_DisplayBreakpointsAndWatchExpressions", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // These four StateButtonTools are reached only through CommandKind_SetRunModeSubmenu.
            debugItems.Add(new TSMenuItemInfo("CommandKind_RunModeForcePass", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_RunModeForceFail", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_RunModeSkip", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_RunModeNormal", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            // This submenu holds ToggleBreakpoint and DisplayBreakpointSettings. It is placed in
            // both step view context menus.
            debugItems.Add(new TSMenuItemInfo("CommandKind_BreakpointSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            debugItems.Add(new TSMenuItemInfo("CommandKind_DisplayBreakpointSettings", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This popup is placed in DEBUG with flag true and holds the five analyzer tools:
            // start, stop, analyze-before-running, show and settings.
            debugItems.Add(new TSMenuItemInfo("ANALYZER_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            debugCategories.Add(new TSMenuCategoryInfo(debugCategoryName, debugItems));
            // This is the same shared list; Configure becomes the sixth category.
            List<TSMenuCategoryInfo> configureCategories = menuCategoryInfos;
            string configureCategoryName = "Configure";
            List<TSMenuItemInfo> configureItems = new List<TSMenuItemInfo>();
            // All seven Configure dialog buttons are placed only in the CONFIGURE popup, in a
            // different order from this declaration.
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureAdapters", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureStationOptions", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureSearchDirectories", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureExternalViewers", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("SEQEDIT_OPTIONS_DLG", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureEngineEnvironment", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureIOConfigurationOptions", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This submenu holds only CommandKind_ConfigureSequenceViews. It is placed in the two
            // step view context menus, not in CONFIGURE.
            configureItems.Add(new TSMenuItemInfo("CommandKind_SequenceViewConfigurationsSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            configureItems.Add(new TSMenuItemInfo("CommandKind_ConfigureSequenceViews", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            configureCategories.Add(new TSMenuCategoryInfo(configureCategoryName, configureItems));
            // This is the same shared list; Tools becomes the seventh category.
            List<TSMenuCategoryInfo> toolsCategories = menuCategoryInfos;
            string toolsCategoryName = "Tools";
            List<TSMenuItemInfo> toolsItems = new List<TSMenuItemInfo>();
            // This is the only tool in the Tools category. It is the first instance in the TOOLS
            // popup, with flag true.
            toolsItems.Add(new TSMenuItemInfo("CommandKind_CustomizeTools", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            toolsCategories.Add(new TSMenuCategoryInfo(toolsCategoryName, toolsItems));
            // This is the same shared list; View becomes the eighth and largest category.
            List<TSMenuCategoryInfo> viewCategories = menuCategoryInfos;
            string viewCategoryName = "View";
            List<TSMenuItemInfo> viewItems = new List<TSMenuItemInfo>();
            // These six pane buttons are placed in the VIEW popup. The two Find results panes
            // appear only there.
            viewItems.Add(new TSMenuItemInfo("VIEW_WORKSPACE_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_STEP_INSERT_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_OUTPUT_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_WINDOWLIST_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_FIND_RESULTS_1_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_FIND_RESULTS_2_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This is one of only two items given a second icon path, and both are
            // StateButtonTools. After AddToolbarItems its MenuDisplayStyle is set to
            // DisplayCheckmark. It is placed in VIEW and on the ENVIRONMENT toolbar, with flag
            // true in both.
            viewItems.Add(new TSMenuItemInfo("LOCK_UI_CONFIG", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\lock_unlocked.ico", "NI_SequenceEditor\\Toolbars\\lock_locked.ico", true));
            // This tool is placed in VIEW and on ENVIRONMENT, with flag true in both.
            viewItems.Add(new TSMenuItemInfo("SHOW_GLOBALS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\opendoc_globals.ico", null, true));
            // Ctrl+U is bound here. SHOW_USERS and SHOW_TYPES (Ctrl+T) each appear in VIEW and on
            // ENVIRONMENT.
            viewItems.Add(new TSMenuItemInfo("SHOW_USERS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlU, null, "NI_SequenceEditor\\Toolbars\\opendoc_users.ico", null, true));
            // This tool is placed only on the ENVIRONMENT toolbar.
            viewItems.Add(new TSMenuItemInfo("SHOW_PROFILER", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\profiler.ico", null, true));
            viewItems.Add(new TSMenuItemInfo("SHOW_TYPES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlT, null, "NI_SequenceEditor\\Toolbars\\opendoc_types.ico", null, true));
            // RESET_UI_CONFIG and CUSTOMIZE_TOOLBAR_AND_MENUS follow LOCK_UI_CONFIG in the VIEW
            // popup.
            viewItems.Add(new TSMenuItemInfo("RESET_UI_CONFIG", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("CUSTOMIZE_TOOLBAR_AND_MENUS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // The VIEW popup nests this submenu and VIEW_EXEC_PANES_SUBMENU; each has its own
            // record in popupInfos.
            viewItems.Add(new TSMenuItemInfo("VIEW_SEQFILE_PANES_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_EXEC_PANES_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // These pane buttons are shared by several submenus. VIEW_STEPS_PANE and
            // VIEW_VARIABLES_PANE each appear in four: the sequence-file and execution panes
            // submenus, SEQFILE_VIEW_MENU and EXECUTION_VIEW_MENU.
            viewItems.Add(new TSMenuItemInfo("VIEW_STEPS_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_SEQUENCES_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in VIEW_EXEC_PANES_SUBMENU and EXECUTION_VIEW_MENU.
            viewItems.Add(new TSMenuItemInfo("VIEW_REPORT_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_VARIABLES_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This is a PopupMenuTool whose only content is the NAV_BACK_LIST ListTool. It is cast
            // to PopupMenuTool after AddToolbarItems to get a segmented drop-down arrow, so it
            // must stay this class. It is placed on the NAVIGATION toolbar.
            viewItems.Add(new TSMenuItemInfo("NAV_BACK", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\nav_back.ico", null, true));
            // This mirrors NAV_BACK with NAV_FORWARD_LIST, and receives the same segmented arrow.
            viewItems.Add(new TSMenuItemInfo("NAV_FORWARD", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\nav_forward.ico", null, true));
            // These ListTools are reached only through the NAV_BACK and NAV_FORWARD popups; this
            // method adds no list entries to them.
            viewItems.Add(new TSMenuItemInfo("NAV_BACK_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("NAV_FORWARD_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null, null, true));
            // This submenu holds the call stack, threads and watch pane buttons declared next.
            viewItems.Add(new TSMenuItemInfo("VIEW_DEBUG_PANES_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_CALLSTACK_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_THREADS_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_WATCH_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This is a different key from SHOW_TYPES. It is placed only in
            // VIEW_SEQFILE_PANES_SUBMENU and SEQFILE_VIEW_MENU.
            viewItems.Add(new TSMenuItemInfo("VIEW_TYPES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This popup is placed in both sequence-file context menus with flag true.
            // EXECUTION_VIEW_MENU is its counterpart in EXEC_STEPVIEW_CONTEXT_MENU.
            viewItems.Add(new TSMenuItemInfo("SEQFILE_VIEW_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("EXECUTION_VIEW_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This tool is placed in VIEW with flag true and in SEQFILE_STEPVIEW_CONTEXT_MENU with
            // flag false. It is also placed in SEQFILE_VIEW_MENU and EXECUTION_VIEW_MENU.
            viewItems.Add(new TSMenuItemInfo("VIEW_STEP_SETTINGS_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // ShowInList and ShowInVariables are placed only in EXEC_STEPVIEW_CONTEXT_MENU, with
            // ShowInVariables first and flag true.
            viewItems.Add(new TSMenuItemInfo("CommandKind_ShowInList", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("CommandKind_ShowInVariables", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in FIND_RESULTS_LIST_CONTEXT_MENU, and
            // CALL_STACK_GOTO_SEQUENCE_FILE only in CALL_STACK_CONTEXT_MENU.
            viewItems.Add(new TSMenuItemInfo("FIND_RESULTS_GOTO_LOCATION", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("CALL_STACK_GOTO_SEQUENCE_FILE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This popup holds the two StateButtonTools declared next. It is placed in
            // SEQFILE_SEQLIST_CONTEXT_MENU.
            viewItems.Add(new TSMenuItemInfo("SEQFILE_SEQLIST_COLUMNS_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("SEQFILE_SEQLIST_SHOW_COMMENTS", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("SEQFILE_SEQLIST_SHOW_REQUIREMENTS", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            // This StateButtonTool is placed only in FIND_RESULTS_LIST_CONTEXT_MENU.
            viewItems.Add(new TSMenuItemInfo("FIND_RESULTS_SHOW_NAMES_FOR_INDICES", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, null, null, true));
            // The graph, legend and overview pane buttons are reached only through
            // VIEW_HIERARCHY_PANES_SUBMENU.
            viewItems.Add(new TSMenuItemInfo("VIEW_GRAPH_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_LEGEND_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_OVERVIEW_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_HIERARCHY_PANES_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This tool is placed directly in the VIEW popup, not in a submenu.
            viewItems.Add(new TSMenuItemInfo("VIEW_ANALYZER_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // The three analyzer document pane buttons each appear in two popups:
            // VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU and ANALYZER_DOCUMENT_CONTEXT_MENU, both
            // ordered rules, options, files.
            viewItems.Add(new TSMenuItemInfo("VIEW_ANALYZER_DOCUMENT_FILES_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_ANALYZER_DOCUMENT_RULES_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_ANALYZER_DOCUMENT_OPTIONS_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            viewItems.Add(new TSMenuItemInfo("VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            viewCategories.Add(new TSMenuCategoryInfo(viewCategoryName, viewItems));
            // This is the same shared list; Edit becomes the ninth category.
            List<TSMenuCategoryInfo> editCategories = menuCategoryInfos;
            string editCategoryName = "Edit";
            List<TSMenuItemInfo> editItems = new List<TSMenuItemInfo>();
            // Ctrl+F is bound here. The tool is placed in EDIT and on ENVIRONMENT, with flag true
            // in both, and FIND_IN_FILES (Ctrl+Shift+F) follows it in each.
            editItems.Add(new TSMenuItemInfo("FIND", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlF, null, "NI_SequenceEditor\\Toolbars\\find.ico", null, true));
            editItems.Add(new TSMenuItemInfo("FIND_IN_FILES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftF, null, "NI_SequenceEditor\\Toolbars\\find_in_files.ico", null, true));
            // Ctrl+X is bound here. EDIT_CUT is placed in EDIT, in both sequence-file context
            // menus and on STANDARD, with flag true in all four. The copy, paste, delete and
            // rename tools that follow it carry flag false.
            editItems.Add(new TSMenuItemInfo("EDIT_CUT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlX, null, "NI_UIControls\\edit_cut.ico", null, true));
            // This tool is also placed in FIND_RESULTS_LIST_CONTEXT_MENU, so Ctrl+C is one tool
            // across five placements.
            editItems.Add(new TSMenuItemInfo("EDIT_COPY", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlC, null, "NI_UIControls\\edit_copy.ico", null, true));
            editItems.Add(new TSMenuItemInfo("EDIT_PASTE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlV, null, "NI_UIControls\\edit_paste.ico", null, true));
            // Shortcut.Del is the bare Delete key, with no modifier.
            editItems.Add(new TSMenuItemInfo("EDIT_DELETE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.Del, null, null, null, true));
            // This tool is placed only in EDIT, with flag true.
            editItems.Add(new TSMenuItemInfo("EDIT_SELECT_ALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlA, null, null, null, true));
            // Ctrl+Z and Ctrl+Y are bound to Undo and Redo. Both start the EDIT popup and end the
            // STANDARD toolbar.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_Undo", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlZ, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_Redo", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlY, null, null, null, true));
            // Ctrl+Shift+D and Ctrl+K are bound to the two diff commands, which are placed only in
            // EDIT.
            editItems.Add(new TSMenuItemInfo("DIFF_SEQUENCE_FILE_WITH", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftD, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlK, null, null, null, true));
            // Its popupInfos record has an empty instance list, so this method gives the submenu
            // no contents. It is placed first in SEQFILE_STEPVIEW_CONTEXT_MENU.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_InsertStepsSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // SequenceProperties and SequenceFileCallbacks are placed in EDIT and in
            // SEQFILE_SEQLIST_CONTEXT_MENU, while SequenceFileProperties is placed only in EDIT.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_SequenceProperties", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_SequenceFileProperties", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_StepProperties", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_SequenceFileCallbacks", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in SEQFILE_SEQLIST_CONTEXT_MENU, as its first instance.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_InsertSequence", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // F2 is bound here. EDIT_RENAME is placed in EDIT and both sequence-file context
            // menus. Ctrl+F2 is bound to EDIT_SMART_RENAME.
            editItems.Add(new TSMenuItemInfo("EDIT_RENAME", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F2, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("EDIT_SMART_RENAME", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlF2, null, null, null, true));
            // EditCode and UnloadStepModule sit together in SEQFILE_STEPVIEW_CONTEXT_MENU.
            // UnloadStepModule is also placed in EXEC_STEPVIEW_CONTEXT_MENU with flag true.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_EditCode", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_UnloadStepModule", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+M is bound here. The tool is placed only in SEQFILE_STEPVIEW_CONTEXT_MENU.
            editItems.Add(new TSMenuItemInfo("SPECIFY_MODULE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlM, null, null, null, true));
            // This ListTool follows FIRST_EDIT_PANEL_OR_SUBSTEP (Ctrl+E) in
            // SEQFILE_STEPVIEW_CONTEXT_MENU; this method adds no list entries to it.
            editItems.Add(new TSMenuItemInfo("EDIT_PANELS_AND_SUBSTEPS_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("FIRST_EDIT_PANEL_OR_SUBSTEP", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlE, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_EditPaths", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This popup holds only CommandKind_Edit_Attributes and is placed in
            // SEQFILE_SEQLIST_CONTEXT_MENU.
            editItems.Add(new TSMenuItemInfo("SEQFILE_SEQLIST_ADVANCED_SUBMENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_Attributes", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Ctrl+G and Ctrl+Shift+G are bound to Find Next and Find Previous. Both are placed in
            // EDIT, on ENVIRONMENT and in FIND_RESULTS_LIST_CONTEXT_MENU; every list places
            // FIND_PREVIOUS before FIND_NEXT.
            editItems.Add(new TSMenuItemInfo("FIND_NEXT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlG, null, "NI_SequenceEditor\\Toolbars\\find_next.ico", null, true));
            editItems.Add(new TSMenuItemInfo("FIND_PREVIOUS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlShiftG, null, "NI_SequenceEditor\\Toolbars\\find_previous.ico", null, true));
            // Its popupInfos record is empty, the same as CommandKind_Edit_InsertStepsSubmenu.
            editItems.Add(new TSMenuItemInfo("CommandKind_Edit_EncapsulateSelectedStepsSubmenu", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            // This popup holds the two buttons declared next and is placed in
            // SEQFILE_STEPVIEW_CONTEXT_MENU with flag true.
            editItems.Add(new TSMenuItemInfo("CREATE_SEQUENCE", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CREATE_SEQUENCE_PREVIEW", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editItems.Add(new TSMenuItemInfo("CREATE_SEQUENCE_WITHOUT_PREVIEW", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in EDIT, with flag true, between EDIT_SELECT_ALL and
            // DIFF_SEQUENCE_FILE_WITH.
            editItems.Add(new TSMenuItemInfo("LAUNCH_QUICKDROP", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            editCategories.Add(new TSMenuCategoryInfo(editCategoryName, editItems));
            // This is the same shared list; Help becomes the tenth category.
            List<TSMenuCategoryInfo> helpCategories = menuCategoryInfos;
            string helpCategoryName = "Help";
            List<TSMenuItemInfo> helpItems = new List<TSMenuItemInfo>();
            // Ctrl+F1 is bound here and F1 to HELP_TOPIC. Both are placed in the HELP popup and on
            // the HELP toolbar.
            helpItems.Add(new TSMenuItemInfo("TESTSTAND_HELP", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlF1, null, "NI_SequenceEditor\\Toolbars\\help_contents.ico", null, true));
            helpItems.Add(new TSMenuItemInfo("ABOUT_BOX", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool appears in both the HELP popup and the HELP toolbar, as do
            // ShowGettingStarted and the discussion forum button.
            helpItems.Add(new TSMenuItemInfo("GUIDE_TO_DOCUMENTATION", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\guide_to_doc.ico", null, true));
            // PATENTS and ABOUT_BOX, along with ShowExamples and ShowUpdateService, are placed
            // only in the HELP popup.
            helpItems.Add(new TSMenuItemInfo("PATENTS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // Flags are set per placement, not per tool. This tool has flag false in the HELP
            // popup but true on the HELP toolbar.
            helpItems.Add(new TSMenuItemInfo("TESTSTAND_WEB_RESOURCES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\web_resources.ico", null, true));
            helpItems.Add(new TSMenuItemInfo("HELP_TOPIC", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.F1, null, "NI_SequenceEditor\\Toolbars\\help.ico", null, true));
            helpItems.Add(new TSMenuItemInfo("TESTSTAND_DISCUSSION_FORUM", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\discussion_forum.ico", null, true));
            helpItems.Add(new TSMenuItemInfo("CommandKind_ShowUpdateService", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            helpItems.Add(new TSMenuItemInfo("CommandKind_ShowExamples", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            helpItems.Add(new TSMenuItemInfo("CommandKind_ShowGettingStarted", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            helpCategories.Add(new TSMenuCategoryInfo(helpCategoryName, helpItems));
            // This is the same shared list; Source Control becomes the eleventh category.
            List<TSMenuCategoryInfo> sourceControlCategories = menuCategoryInfos;
            string sourceControlCategoryName = "Source Control";
            List<TSMenuItemInfo> sourceControlItems = new List<TSMenuItemInfo>();
            // All twelve source control items are plain ButtonTools with no shortcut or icon. They
            // are placed only in the SOURCE_CONTROL popup.
            sourceControlItems.Add(new TSMenuItemInfo("GET_LATEST_VERSION", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("CHECK_OUT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("CHECK_IN", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("UNDO_CHECK_OUT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("ADD_TO_SOURCE_CONTROL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("REMOVE_FROM_SOURCE_CONTROL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("SC_SHOW_HISTORY", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("SC_SHOW_DIFFERENCES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("SCC_PROPERTIES", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("SC_REFRESH_ALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("SCC_PROVIDER_OPTIONS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlItems.Add(new TSMenuItemInfo("RUN_SCC", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            sourceControlCategories.Add(new TSMenuCategoryInfo(sourceControlCategoryName, sourceControlItems));
            // This is the same shared list; Sequence Hierarchy becomes the twelfth category.
            List<TSMenuCategoryInfo> hierarchyCategories = menuCategoryInfos;
            string hierarchyCategoryName = "Sequence Hierarchy";
            List<TSMenuItemInfo> hierarchyItems = new List<TSMenuItemInfo>();
            // This tool is placed in VIEW_SEQFILE_PANES_SUBMENU, both sequence-file context menus
            // and WINDOWS_FILES_CONTEXT_MENU. In every one of those lists,
            // DISPLAY_HIERARCHY_VIEW_USING_MENU follows it directly.
            hierarchyItems.Add(new TSMenuItemInfo("DISPLAY_HIERARCHY_VIEW", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This tool is placed only in the two sequence-file context menus, with flag true in
            // both.
            hierarchyItems.Add(new TSMenuItemInfo("DISPLAY_HIERARCHY_FOR_SEQUENCE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            // This is the seventh and last Loc entry. It is the sole content of the
            // DISPLAY_HIERARCHY_VIEW_USING_MENU popup.
            hierarchyItems.Add(new TSMenuItemInfo("DisplayHierarchyUsingEntryPointsLoc", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, "DISPLAY GRAPH WITH ENTRY PT LOC", null, null, false));
            // This popup holds only DisplayHierarchyUsingEntryPointsLoc. It is placed with flag
            // false in each of its four menus.
            hierarchyItems.Add(new TSMenuItemInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null, null, true));
            hierarchyCategories.Add(new TSMenuCategoryInfo(hierarchyCategoryName, hierarchyItems));
            // This is the same shared list; Analyzer becomes the thirteenth and final category.
            List<TSMenuCategoryInfo> analyzerCategories = menuCategoryInfos;
            string analyzerCategoryName = "Analyzer";
            List<TSMenuItemInfo> analyzerItems = new List<TSMenuItemInfo>();
            // The five analyzer items are reached through ANALYZER_SUBMENU. SHOW_ANALYZER is also
            // placed on the ENVIRONMENT toolbar.
            analyzerItems.Add(new TSMenuItemInfo("ANALYZER_START_ANALYSIS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_Analyzer\\StartAnalysis.ico", null, true));
            analyzerItems.Add(new TSMenuItemInfo("ANALYZER_STOP_ANALYSIS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_Analyzer\\StopAllAnalysis.ico", null, true));
            analyzerItems.Add(new TSMenuItemInfo("ANALYZER_SETTINGS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_Analyzer\\AnalyzerSettings.ico", null, true));
            // This is the second StateButtonTool that passes two icon paths. After AddToolbarItems
            // it is cast to StateButtonTool to show a checkmark in menus.
            analyzerItems.Add(new TSMenuItemInfo("ANALYZER_ANALYZE_BEFORE_RUNNING", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, "NI_Analyzer\\AnalyzeBeforeRunningOff.ico", "NI_Analyzer\\AnalyzeBeforeRunningOn.ico", true));
            analyzerItems.Add(new TSMenuItemInfo("ANALYZER_RULE_EDITOR", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null, null, true));
            analyzerItems.Add(new TSMenuItemInfo("SHOW_ANALYZER", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_Analyzer\\CurrentPrj.ico", null, true));
            analyzerCategories.Add(new TSMenuCategoryInfo(analyzerCategoryName, analyzerItems));
            // This is a third name for the same list, holding all thirteen categories; it is the
            // list handed to AddToolbarItems.
            List<TSMenuCategoryInfo> categoryInfos = menuCategoryInfos;
            // This list has 41 records, one for each PopupMenuTool declared in the categories. A
            // popup nests by listing another popup's key: FILE holds FILE_NEW_SUBMENU, and DEBUG
            // holds ANALYZER_SUBMENU. The same tool may appear in many popups. Each instance
            // carries its own flag, so VIEW_STEP_SETTINGS_PANE is true in VIEW but false in
            // SEQFILE_STEPVIEW_CONTEXT_MENU. Two records, CommandKind_Edit_InsertStepsSubmenu and
            // CommandKind_Edit_EncapsulateSelectedStepsSubmenu, have empty lists.
            List<TSPopupMenuInfo> popupInfos = new List<TSPopupMenuInfo>() { 
                new TSPopupMenuInfo("FILE", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Login", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Logout", false),
                    new TSPopupMenuItemInstanceInfo("FILE_NEW_SUBMENU", true),
                    new TSPopupMenuItemInstanceInfo("FILE_OPEN", false),
                    new TSPopupMenuItemInstanceInfo("FILE_CLOSE", false),
                    new TSPopupMenuItemInstanceInfo("CLOSE_WORKSPACE_FILE", false),
                    new TSPopupMenuItemInstanceInfo("ADD_FILE_TO_WORKSPACE", true),
                    new TSPopupMenuItemInstanceInfo("SAVE_CURRENT", false),
                    new TSPopupMenuItemInstanceInfo("SAVE_AS_CURRENT", false),
                    new TSPopupMenuItemInstanceInfo("SAVE_ALL", false),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_UnloadAllModules", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LockUnlock", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_MRUFiles_Set", true),
                    new TSPopupMenuItemInstanceInfo("WORKSPACE_MRU_LIST", true),
                    new TSPopupMenuItemInstanceInfo("EXIT_APP", true)
                 }),
                new TSPopupMenuInfo("EXECUTE", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("DefaultExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunCurrentSequence", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Restart", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunSelectedSteps", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunSelectedStepsUsingEntryPointsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LoopOnSelectedSteps", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakOnFirstStep", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakOnStepFailure", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakOnSequenceFailure", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_TracingEnabled", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("WINDOW", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CASCADE_WINDOWS", false),
                    new TSPopupMenuItemInstanceInfo("TILE_WINDOWS", false),
                    new TSPopupMenuItemInstanceInfo("CLOSE_ALL_WINDOWS", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_CloseCompletedExecutions", false),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("WINDOW_LIST", true)
                 }),
                new TSPopupMenuInfo("DEBUG", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_ToggleBreakpoint", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SetRunModeSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Resume", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_StepInto", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_StepOver", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_StepOut", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SetNextStep", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Break", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Terminate", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Abort", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakAll", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_TerminateAll", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_AbortAll", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ResumeAll", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_DisplayBreakpointsAndWatchExpressions", true),
                    new TSPopupMenuItemInstanceInfo("ANALYZER_SUBMENU", true),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("CommandKind_SetRunModeSubmenu", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunModeForcePass", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunModeForceFail", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunModeSkip", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunModeNormal", false)
                 }),
                new TSPopupMenuInfo("CONFIGURE", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("SEQEDIT_OPTIONS_DLG", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureStationOptions", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureSearchDirectories", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureExternalViewers", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureAdapters", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureEngineEnvironment", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureIOConfigurationOptions", false),
                    new TSPopupMenuItemInstanceInfo("DefaultConfigEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("TOOLS", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_CustomizeTools", true),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("HELP", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("TESTSTAND_HELP", true),
                    new TSPopupMenuItemInstanceInfo("HELP_TOPIC", false),
                    new TSPopupMenuItemInstanceInfo("GUIDE_TO_DOCUMENTATION", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ShowGettingStarted", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ShowExamples", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ShowUpdateService", true),
                    new TSPopupMenuItemInstanceInfo("TESTSTAND_WEB_RESOURCES", false),
                    new TSPopupMenuItemInstanceInfo("TESTSTAND_DISCUSSION_FORUM", false),
                    new TSPopupMenuItemInstanceInfo("PATENTS", true),
                    new TSPopupMenuItemInstanceInfo("ABOUT_BOX", true),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("VIEW", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_SEQFILE_PANES_SUBMENU", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_HIERARCHY_PANES_SUBMENU", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_EXEC_PANES_SUBMENU", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_STEP_SETTINGS_PANE", true),
                    new TSPopupMenuItemInstanceInfo("VIEW_DEBUG_PANES_SUBMENU", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_STEP_INSERT_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_OUTPUT_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_WORKSPACE_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_WINDOWLIST_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_FIND_RESULTS_1_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_FIND_RESULTS_2_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_PANE", false),
                    new TSPopupMenuItemInstanceInfo("LOCK_UI_CONFIG", true),
                    new TSPopupMenuItemInstanceInfo("RESET_UI_CONFIG", false),
                    new TSPopupMenuItemInstanceInfo("CUSTOMIZE_TOOLBAR_AND_MENUS", false),
                    new TSPopupMenuItemInstanceInfo("SHOW_GLOBALS", true),
                    new TSPopupMenuItemInstanceInfo("SHOW_TYPES", false),
                    new TSPopupMenuItemInstanceInfo("SHOW_USERS", false),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("CommandKind_RunSelectedStepsUsingEntryPointsSubmenu", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("RunSelectedStepsUsingEntryPointsLoc", false)
                 }),
                new TSPopupMenuInfo("CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("LoopOnSelectedStepsUsingEntryPointsLoc", false)
                 }),
                new TSPopupMenuInfo("EDIT", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_Undo", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_Redo", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_CUT", true),
                    new TSPopupMenuItemInstanceInfo("EDIT_COPY", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_PASTE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_DELETE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_RENAME", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_SELECT_ALL", true),
                    new TSPopupMenuItemInstanceInfo("LAUNCH_QUICKDROP", true),
                    new TSPopupMenuItemInstanceInfo("DIFF_SEQUENCE_FILE_WITH", true),
                    new TSPopupMenuItemInstanceInfo("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION", false),
                    new TSPopupMenuItemInstanceInfo("FIND", true),
                    new TSPopupMenuItemInstanceInfo("FIND_IN_FILES", false),
                    new TSPopupMenuItemInstanceInfo("FIND_PREVIOUS", false),
                    new TSPopupMenuItemInstanceInfo("FIND_NEXT", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_SequenceProperties", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_SequenceFileProperties", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_SequenceFileCallbacks", false),
                    new TSPopupMenuItemInstanceInfo("ExeEntryPointLoc", false),
                    new TSPopupMenuItemInstanceInfo("ConfigEntryPointLoc", false)
                 }),
                new TSPopupMenuInfo("CommandKind_Edit_InsertStepsSubmenu", new List<TSPopupMenuItemInstanceInfo>(){}),
                new TSPopupMenuInfo("SEQFILE_STEPVIEW_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_InsertStepsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_EncapsulateSelectedStepsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("FIRST_EDIT_PANEL_OR_SUBSTEP", true),
                    new TSPopupMenuItemInstanceInfo("EDIT_PANELS_AND_SUBSTEPS_LIST", false),
                    new TSPopupMenuItemInstanceInfo("SPECIFY_MODULE", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_EditCode", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_UnloadStepModule", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_STEP_SETTINGS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("CREATE_SEQUENCE", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakpointSubmenu", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SetRunModeSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_CUT", true),
                    new TSPopupMenuItemInstanceInfo("EDIT_COPY", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_PASTE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_DELETE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_RENAME", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunSelectedSteps", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunSelectedStepsUsingEntryPointsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LoopOnSelectedSteps", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SequenceViewConfigurationsSubmenu", true),
                    new TSPopupMenuItemInstanceInfo("SEQFILE_VIEW_MENU", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_FOR_SEQUENCE", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW", false),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", false)
                 }),
                new TSPopupMenuInfo("CommandKind_BreakpointSubmenu", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_ToggleBreakpoint", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_DisplayBreakpointSettings", false)
                 }),
                new TSPopupMenuInfo("SEQFILE_SEQLIST_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_InsertSequence", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunCurrentSequence", true),
                    new TSPopupMenuItemInstanceInfo("EDIT_CUT", true),
                    new TSPopupMenuItemInstanceInfo("EDIT_COPY", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_PASTE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_DELETE", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_RENAME", false),
                    new TSPopupMenuItemInstanceInfo("SEQFILE_SEQLIST_ADVANCED_SUBMENU", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_SequenceFileCallbacks", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_SequenceProperties", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_FOR_SEQUENCE", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW", false),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", false),
                    new TSPopupMenuItemInstanceInfo("SEQFILE_VIEW_MENU", true),
                    new TSPopupMenuItemInstanceInfo("SEQFILE_SEQLIST_COLUMNS_MENU", true)
                 }),
                new TSPopupMenuInfo("VIEW_SEQFILE_PANES_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_STEPS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_SEQUENCES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_VARIABLES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_TYPES", false),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", false)
                 }),
                new TSPopupMenuInfo("VIEW_EXEC_PANES_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_STEPS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_VARIABLES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_REPORT_PANE", false)
                 }),
                new TSPopupMenuInfo("NAV_BACK", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("NAV_BACK_LIST", false)
                 }),
                new TSPopupMenuInfo("NAV_FORWARD", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("NAV_FORWARD_LIST", false)
                 }),
                new TSPopupMenuInfo("VIEW_DEBUG_PANES_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_CALLSTACK_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_THREADS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_WATCH_PANE", false)
                 }),
                new TSPopupMenuInfo("SEQFILE_VIEW_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_STEPS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_SEQUENCES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_VARIABLES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_STEP_SETTINGS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_TYPES", false)
                 }),
                new TSPopupMenuInfo("EXECUTION_VIEW_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_STEPS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_VARIABLES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_REPORT_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_STEP_SETTINGS_PANE", false)
                 }),
                new TSPopupMenuInfo("EXEC_STEPVIEW_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakpointSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SetRunModeSubmenu", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_UnloadStepModule", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SetNextStep", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunSelectedSteps", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_LoopOnSelectedSteps", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ShowInVariables", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ShowInList", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_SequenceViewConfigurationsSubmenu", true),
                    new TSPopupMenuItemInstanceInfo("EXECUTION_VIEW_MENU", true)
                 }),
                new TSPopupMenuInfo("CommandKind_SequenceViewConfigurationsSubmenu", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_ConfigureSequenceViews", true)
                 }),
                new TSPopupMenuInfo("SOURCE_CONTROL", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("GET_LATEST_VERSION", false),
                    new TSPopupMenuItemInstanceInfo("CHECK_OUT", false),
                    new TSPopupMenuItemInstanceInfo("CHECK_IN", false),
                    new TSPopupMenuItemInstanceInfo("UNDO_CHECK_OUT", false),
                    new TSPopupMenuItemInstanceInfo("ADD_TO_SOURCE_CONTROL", true),
                    new TSPopupMenuItemInstanceInfo("REMOVE_FROM_SOURCE_CONTROL", false),
                    new TSPopupMenuItemInstanceInfo("SC_SHOW_HISTORY", true),
                    new TSPopupMenuItemInstanceInfo("SC_SHOW_DIFFERENCES", false),
                    new TSPopupMenuItemInstanceInfo("SCC_PROPERTIES", false),
                    new TSPopupMenuItemInstanceInfo("SC_REFRESH_ALL", false),
                    new TSPopupMenuItemInstanceInfo("SCC_PROVIDER_OPTIONS", true),
                    new TSPopupMenuItemInstanceInfo("RUN_SCC", false)
                 }),
                new TSPopupMenuInfo("CALL_STACK_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CALL_STACK_GOTO_SEQUENCE_FILE", false)
                 }),
                new TSPopupMenuInfo("FIND_RESULTS_LIST_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("FIND_RESULTS_GOTO_LOCATION", false),
                    new TSPopupMenuItemInstanceInfo("FIND_PREVIOUS", false),
                    new TSPopupMenuItemInstanceInfo("FIND_NEXT", false),
                    new TSPopupMenuItemInstanceInfo("FIND_RESULTS_SHOW_NAMES_FOR_INDICES", false),
                    new TSPopupMenuItemInstanceInfo("EDIT_COPY", false)
                 }),
                new TSPopupMenuInfo("SEQFILE_SEQLIST_COLUMNS_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("SEQFILE_SEQLIST_SHOW_COMMENTS", false),
                    new TSPopupMenuItemInstanceInfo("SEQFILE_SEQLIST_SHOW_REQUIREMENTS", false)
                 }),
                new TSPopupMenuInfo("NO_WORKSPACE_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("NEW_WORKSPACE_FILE", false),
                    new TSPopupMenuItemInstanceInfo("OPEN_WORKSPACE_FILE", false)
                 }),
                new TSPopupMenuInfo("WINDOWS_FILES_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("RUN_FIRST_EXE_ENTRYPT", false),
                    new TSPopupMenuItemInstanceInfo("RUN_SECOND_EXE_ENTRYPT", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_RunCurrentSequence", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW", true),
                    new TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_OpenSequenceFiles", true),
                    new TSPopupMenuItemInstanceInfo("FILE_CLOSE", false)
                 }),
                new TSPopupMenuInfo("WINDOWS_EXECUTIONS_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("FILE_CLOSE", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_CloseCompletedExecutions", false),
                    new TSPopupMenuItemInstanceInfo("GO", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Terminate", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Break", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_Abort", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_BreakAll", true),
                    new TSPopupMenuItemInstanceInfo("CommandKind_TerminateAll", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_AbortAll", false),
                    new TSPopupMenuItemInstanceInfo("CommandKind_ResumeAll", false)
                 }),
                new TSPopupMenuInfo("SEQFILE_SEQLIST_ADVANCED_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_Attributes", false)
                 }),
                new TSPopupMenuInfo("DISPLAY_HIERARCHY_VIEW_USING_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("DisplayHierarchyUsingEntryPointsLoc", false)
                 }),
                new TSPopupMenuInfo("VIEW_HIERARCHY_PANES_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_GRAPH_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_LEGEND_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_OVERVIEW_PANE", false)
                 }),
                new TSPopupMenuInfo("VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_RULES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_OPTIONS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_FILES_PANE", false)
                 }),
                new TSPopupMenuInfo("ANALYZER_DOCUMENT_CONTEXT_MENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_RULES_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_OPTIONS_PANE", false),
                    new TSPopupMenuItemInstanceInfo("VIEW_ANALYZER_DOCUMENT_FILES_PANE", false)
                 }),
                new TSPopupMenuInfo("ANALYZER_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("ANALYZER_START_ANALYSIS", false),
                    new TSPopupMenuItemInstanceInfo("ANALYZER_STOP_ANALYSIS", false),
                    new TSPopupMenuItemInstanceInfo("ANALYZER_ANALYZE_BEFORE_RUNNING", false),
                    new TSPopupMenuItemInstanceInfo("SHOW_ANALYZER", false),
                    new TSPopupMenuItemInstanceInfo("ANALYZER_SETTINGS", false)
                 }),
                new TSPopupMenuInfo("FILE_NEW_SUBMENU", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CommandKind_Edit_NewSequenceFile", false),
                    new TSPopupMenuItemInstanceInfo("NEW_WORKSPACE_FILE", false),
                    new TSPopupMenuItemInstanceInfo("NEW_ANALYZER_PROJECT", false)
                 }),
                new TSPopupMenuInfo("CommandKind_Edit_EncapsulateSelectedStepsSubmenu", new List<TSPopupMenuItemInstanceInfo>(){}),
                new TSPopupMenuInfo("CREATE_SEQUENCE", new List<TSPopupMenuItemInstanceInfo>() {
                    new TSPopupMenuItemInstanceInfo("CREATE_SEQUENCE_PREVIEW", false),
                    new TSPopupMenuItemInstanceInfo("CREATE_SEQUENCE_WITHOUT_PREVIEW", false)
                 })
            };
            // This list has seven toolbars, each with null as its third argument, and toolbar
            // items are named by tool key just as in the popups. MAIN_MENU holds the ten top-level
            // menus, and CONTEXT_MENUS holds the nine context popups. SHOW_DOCUMENT_TOOLBARS
            // starts empty. These toolbar keys are the ones read back through
            // toolbarsManager.Toolbars below, so both places must match.
            List<TSToolbarInfo> toolbarInfos = new List<TSToolbarInfo>() {
                new TSToolbarInfo("MAIN_MENU", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("FILE", false),
                    new TSToolbarItemInstanceInfo("EDIT", false),
                    new TSToolbarItemInstanceInfo("VIEW", false),
                    new TSToolbarItemInstanceInfo("EXECUTE", false),
                    new TSToolbarItemInstanceInfo("DEBUG", false),
                    new TSToolbarItemInstanceInfo("CONFIGURE", false),
                    new TSToolbarItemInstanceInfo("SOURCE_CONTROL", false),
                    new TSToolbarItemInstanceInfo("TOOLS", false),
                    new TSToolbarItemInstanceInfo("WINDOW", false),
                    new TSToolbarItemInstanceInfo("HELP", false)
                 }, null),
                new TSToolbarInfo("STANDARD", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("CommandKind_Edit_NewSequenceFile", false),
                    new TSToolbarItemInstanceInfo("FILE_OPEN", false),
                    new TSToolbarItemInstanceInfo("SAVE_CURRENT", false),
                    new TSToolbarItemInstanceInfo("SAVE_ALL", false),
                    new TSToolbarItemInstanceInfo("EDIT_CUT", true),
                    new TSToolbarItemInstanceInfo("EDIT_COPY", false),
                    new TSToolbarItemInstanceInfo("EDIT_PASTE", false),
                    new TSToolbarItemInstanceInfo("CommandKind_Edit_Undo", false),
                    new TSToolbarItemInstanceInfo("CommandKind_Edit_Redo", false)
                 }, null),
                new TSToolbarInfo("ENVIRONMENT", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("SHOW_GLOBALS", true),
                    new TSToolbarItemInstanceInfo("SHOW_TYPES", false),
                    new TSToolbarItemInstanceInfo("SHOW_USERS", false),
                    new TSToolbarItemInstanceInfo("SHOW_PROFILER", false),
                    new TSToolbarItemInstanceInfo("SHOW_ANALYZER", false),
                    new TSToolbarItemInstanceInfo("FIND", true),
                    new TSToolbarItemInstanceInfo("FIND_IN_FILES", false),
                    new TSToolbarItemInstanceInfo("FIND_PREVIOUS", false),
                    new TSToolbarItemInstanceInfo("FIND_NEXT", false),
                    new TSToolbarItemInstanceInfo("LOCK_UI_CONFIG", true)
                 }, null),
                new TSToolbarInfo("NAVIGATION", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("NAV_BACK", false),
                    new TSToolbarItemInstanceInfo("NAV_FORWARD", false)
                 }, null),
                new TSToolbarInfo("HELP", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("TESTSTAND_HELP", false),
                    new TSToolbarItemInstanceInfo("HELP_TOPIC", false),
                    new TSToolbarItemInstanceInfo("GUIDE_TO_DOCUMENTATION", false),
                    new TSToolbarItemInstanceInfo("CommandKind_ShowGettingStarted", false),
                    new TSToolbarItemInstanceInfo("TESTSTAND_WEB_RESOURCES", true),
                    new TSToolbarItemInstanceInfo("TESTSTAND_DISCUSSION_FORUM", false)
                 }, null),
                new TSToolbarInfo("SHOW_DOCUMENT_TOOLBARS", new List<TSToolbarItemInstanceInfo>(), null),
                new TSToolbarInfo("CONTEXT_MENUS", new List<TSToolbarItemInstanceInfo>() {
                    new TSToolbarItemInstanceInfo("SEQFILE_STEPVIEW_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("SEQFILE_SEQLIST_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("EXEC_STEPVIEW_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("CALL_STACK_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("FIND_RESULTS_LIST_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("NO_WORKSPACE_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("WINDOWS_FILES_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("WINDOWS_EXECUTIONS_CONTEXT_MENU", false),
                    new TSToolbarItemInstanceInfo("ANALYZER_DOCUMENT_CONTEXT_MENU", false)
                 }, null)
            };
            // This suspends the manager's updates while many tools and toolbars change at once.
            // Everything from here to EndUpdate is applied as one batch.
            toolbarsManager.BeginUpdate();
            // This hands over the three tables, plus false. Every line after this reads tools and
            // toolbars by key from the manager, so it can only run after this call has created
            // them.
            AddToolbarItems(toolbarsManager, categoryInfos, popupInfos, toolbarInfos, false);
            // The engine is used here only to fetch localized captions for the three entries in
            // the new-file submenu.
            NationalInstruments.TestStand.Interop.API.Engine engine = MainForm.GetTSEngine();
            // This cast works because FILE_NEW_SUBMENU was declared as a PopupMenuTool in the File
            // category. Its Tools collection holds the three instances listed in the
            // FILE_NEW_SUBMENU popup record.
            Infragistics.Win.UltraWinToolbars.PopupMenuTool newSubmenu = (Infragistics.Win.UltraWinToolbars.PopupMenuTool) toolbarsManager.Tools["FILE_NEW_SUBMENU"];
            // InstanceProps changes only this placement, so the STANDARD toolbar instance of
            // CommandKind_Edit_NewSequenceFile keeps its shared caption. GetResourceString looks
            // up the SEQEDIT_MENUS category with the given key and returns its third argument when
            // the entry is absent. The out variable found is declared here, reused by the next two
            // lookups, and otherwise never read.
            newSubmenu.Tools["CommandKind_Edit_NewSequenceFile"].InstanceProps.Caption = engine.GetResourceString("SEQEDIT_MENUS", "NEW_SEQUENCE_FILE_IN_SUBMENU", "&Sequence Fileasdfasdf", out object found);
            // This sets a blank small image for this submenu instance only; the shared tool has no
            // icon of its own.
            newSubmenu.Tools["CommandKind_Edit_NewSequenceFile"].InstanceProps.AppearancesSmall.Appearance.Image = "ni_blank.ico";
            // The caption is set for the submenu instance only, so NEW_WORKSPACE_FILE keeps its
            // shared caption in NO_WORKSPACE_CONTEXT_MENU.
            newSubmenu.Tools["NEW_WORKSPACE_FILE"].InstanceProps.Caption = engine.GetResourceString("SEQEDIT_MENUS", "NEW_WORKSPACE_FILE_IN_SUBMENU", "&Workspace Filasdfasdfe...", out found);
            // NEW_ANALYZER_PROJECT is placed only in this submenu, so the instance caption is the
            // only caption shown for it.
            newSubmenu.Tools["NEW_ANALYZER_PROJECT"].InstanceProps.Caption = engine.GetResourceString("SEQEDIT_MENUS", "NEW_ANALYZER_PROJECT_IN_SUBMENU", "&Analyzer Projeasdfasdfct", out found);
            // This cast relies on WINDOW_LIST having been declared as an MdiWindowListTool in the
            // Window category; any other class would throw InvalidCastException here.
            Infragistics.Win.UltraWinToolbars.MdiWindowListTool windowList = (Infragistics.Win.UltraWinToolbars.MdiWindowListTool) toolbarsManager.Tools["WINDOW_LIST"];
            // This and the next four lines hide the window list's built-in arrange, cascade, close
            // and tile commands. The WINDOW popup already places its own CASCADE_WINDOWS,
            // TILE_WINDOWS and CLOSE_ALL_WINDOWS buttons beside WINDOW_LIST.
            windowList.DisplayArrangeIconsCommand = Infragistics.Win.UltraWinToolbars.MdiWindowListCommandDisplayStyle.Hide;
            windowList.DisplayCascadeCommand = Infragistics.Win.UltraWinToolbars.MdiWindowListCommandDisplayStyle.Hide;
            windowList.DisplayCloseWindowsCommand = Infragistics.Win.UltraWinToolbars.MdiWindowListCommandDisplayStyle.Hide;
            windowList.DisplayTileHorizontalCommand = Infragistics.Win.UltraWinToolbars.MdiWindowListCommandDisplayStyle.Hide;
            // The four casts that follow depend on the classes declared in the categories:
            // StateButtonTool for LOCK_UI_CONFIG and ANALYZER_ANALYZE_BEFORE_RUNNING, and
            // PopupMenuTool for NAV_BACK and NAV_FORWARD. The two state buttons show a checkmark
            // when placed in a menu. The two navigation popups get a segmented drop-down arrow,
            // splitting the button face from the list that drops down.
            windowList.DisplayTileVerticalCommand = Infragistics.Win.UltraWinToolbars.MdiWindowListCommandDisplayStyle.Hide;
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool) toolbarsManager.Tools["LOCK_UI_CONFIG"]).MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool) toolbarsManager.Tools["ANALYZER_ANALYZE_BEFORE_RUNNING"]).MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
            ((Infragistics.Win.UltraWinToolbars.PopupMenuTool) toolbarsManager.Tools["NAV_BACK"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            ((Infragistics.Win.UltraWinToolbars.PopupMenuTool) toolbarsManager.Tools["NAV_FORWARD"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            // This toolbar is declared with no items, and customization is turned off for it here.
            toolbarsManager.Toolbars["SHOW_DOCUMENT_TOOLBARS"].Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            // The dock layout uses three rows. MAIN_MENU sits alone in row 0. NAVIGATION,
            // STANDARD, ENVIRONMENT, HELP and SHOW_DOCUMENT_TOOLBARS fill columns 0 to 4 of row 1.
            // CONTEXT_MENUS sits in row 2 and is then hidden.
            toolbarsManager.Toolbars["MAIN_MENU"].DockedRow = 0;
            toolbarsManager.Toolbars["MAIN_MENU"].DockedColumn = 0;
            // MAIN_MENU is the only toolbar marked as the main menu bar, which makes it the form's
            // menu bar rather than a plain toolbar.
            toolbarsManager.Toolbars["MAIN_MENU"].IsMainMenuBar = true;
            // NAVIGATION holds only NAV_BACK and NAV_FORWARD, and takes the leftmost slot of row
            // 1.
            toolbarsManager.Toolbars["NAVIGATION"].DockedRow = 1;
            toolbarsManager.Toolbars["NAVIGATION"].DockedColumn = 0;
            // STANDARD follows NAVIGATION in row 1.
            toolbarsManager.Toolbars["STANDARD"].DockedRow = 1;
            toolbarsManager.Toolbars["STANDARD"].DockedColumn = 1;
            // ENVIRONMENT takes the third slot of row 1.
            toolbarsManager.Toolbars["ENVIRONMENT"].DockedRow = 1;
            toolbarsManager.Toolbars["ENVIRONMENT"].DockedColumn = 2;
            // This indexes the Toolbars collection, so it reaches the HELP toolbar and not the
            // HELP popup tool with the same key.
            toolbarsManager.Toolbars["HELP"].DockedRow = 1;
            toolbarsManager.Toolbars["HELP"].DockedColumn = 3;
            // SHOW_DOCUMENT_TOOLBARS is given the last column of row 1, even though this method
            // puts nothing on it.
            toolbarsManager.Toolbars["SHOW_DOCUMENT_TOOLBARS"].DockedRow = 1;
            toolbarsManager.Toolbars["SHOW_DOCUMENT_TOOLBARS"].DockedColumn = 4;
            // CONTEXT_MENUS gets its own row 2 before it is hidden.
            toolbarsManager.Toolbars["CONTEXT_MENUS"].DockedRow = 2;
            toolbarsManager.Toolbars["CONTEXT_MENUS"].DockedColumn = 0;
            // The toolbar is hidden, but its nine context popups remain tools in the manager,
            // reachable by key.
            toolbarsManager.Toolbars["CONTEXT_MENUS"].Visible = false;
            // This pairs with the BeginUpdate above, and the manager resumes with every change
            // made in between.
            toolbarsManager.EndUpdate();
        }
    }
}
