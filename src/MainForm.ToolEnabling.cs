/*
 * Decides whether the editor's toolbar tools, menu items and context menu items that are not
 * driven by engine commands should be enabled, and builds the items behind list tools and the
 * standard clipboard context menu. Cut, copy, paste and delete context menu items are built by
 * CreateStandardMenuItem, which uses one key to look up the caption resource, the enabled state
 * from NonCommandToolShouldBeEnabled and the shortcut of the toolbar tool with that key. The
 * handlers find the deepest active control that implements IEditSupport or IHelpSupport, delegate
 * to it, and show a wait cursor around the call. NonCommandToolShouldBeEnabled is one switch over
 * tool keys that reads the active MDI child, focused controls, user privileges, dockable pane
 * state and the workspace. For keys the switch does not list, and for the keys that only set a
 * submenu's visibility, it returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public partial class MainForm : System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
    {
        /// <summary>
        /// Rebuilds the items of a toolbar list tool from the ICustomListTool stored in the tool's
        /// SharedProps.Tag. The toolbar items are copied from the custom item objects each time, so
        /// a refresh shows the provider's current items.
        /// </summary>
        private void RefreshCustomListTool(Infragistics.Win.UltraWinToolbars.ListTool listTool)
        {
            // The provider comes from the shared Tag. The `as` cast gives null when the Tag holds
            // an object of another type.
            ICustomListTool customListTool = listTool.SharedProps.Tag as ICustomListTool;
            IEnumerable<CustomListToolItem> customListToolItems;

            customListToolItems = this.GetCustomListToolItems(customListTool);

            // The list is cleared first so that items from an earlier refresh do not pile up next
            // to the new ones.
            listTool.ListToolItems.Clear();
            foreach (CustomListToolItem customListToolItem in customListToolItems)
            {
                // Each custom item becomes one toolbar item with an empty key and the custom
                // caption as its text. The items are added in the order the enumeration yields
                // them.
                Infragistics.Win.UltraWinToolbars.ListToolItem listToolItem = listTool.ListToolItems.Add("", customListToolItem.Caption, false);
                // Enabled and Value are copied onto the toolbar item, so code that reads the
                // toolbar item sees the custom item's state and value.
                listToolItem.Enabled = customListToolItem.Enabled;
                listToolItem.Value = customListToolItem.Value;
                // The image is set only when an icon name is given. Items without one keep the
                // default appearance image.
                if (!String.IsNullOrEmpty(customListToolItem.IconName))
                {
                    listToolItem.Appearance.Image = customListToolItem.IconName;
                }
            }
        }
        /// <summary>
        /// Adds standard clipboard menu items to a context menu dynamically.
        /// </summary>
        public void AddStandardClipboardMenuItems(ArrayList menuItems)
        {
            // Four items are appended to the caller's list in the order Cut, Copy, Paste, Delete.
            // Entries already in the list are left in place.
            menuItems.Add(CreateStandardMenuItem("EDIT_CUT", new EventHandler(OnStandardContextMenuItem_Cut)));
            menuItems.Add(CreateStandardMenuItem("EDIT_COPY", new EventHandler(OnStandardContextMenuItem_Copy)));
            menuItems.Add(CreateStandardMenuItem("EDIT_PASTE", new EventHandler(OnStandardContextMenuItem_Paste)));
            menuItems.Add(CreateStandardMenuItem("EDIT_DELETE", new EventHandler(OnStandardContextMenuItem_Delete)));
        }
        /// <summary>
        /// Builds one context menu item from a tool key. The caption comes from the "SEQEDIT_MENUS"
        /// string table under that key, and the shortcut comes from the toolbar tool registered
        /// under the same key. Every key passed here must therefore exist both as a resource and in
        /// toolbarsMgr.Tools.
        /// </summary>
        private System.Windows.Forms.MenuItem CreateStandardMenuItem(string menuKey, System.EventHandler eventCallback)
        {
            System.Windows.Forms.MenuItem mi;
            mi = new System.Windows.Forms.MenuItem(RString("SEQEDIT_MENUS", menuKey), eventCallback);
            // The enabled state is computed once, when the item is built. It reflects the focus
            // and selection at the moment the menu is created, not later changes.
            mi.Enabled = this.NonCommandToolShouldBeEnabled(menuKey);
            // The shortcut is copied from the toolbar tool so that the context menu shows the same
            // key combination as the main menu.
            mi.Shortcut = this.toolbarsMgr.Tools[menuKey].ShortcutResolved;
            return mi;
        }
        /// <summary>
        /// Context menu cut: delegates to the deepest focused control that implements IEditSupport.
        /// </summary>
        public void OnStandardContextMenuItem_Cut(System.Object sender, System.EventArgs e)
        {
            IEditSupport editSupport;

            // Cut could take a long time if many steps are selected.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Get the currently active and focused IEditSupport control
            editSupport = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
            // No focused control implementing IEditSupport means nothing is cut. The cursor is
            // still reset below.
            if (editSupport != null)
            {
                editSupport.DoCut();
            }

            // The cursor is reset only after DoCut returns, because the wait cursor covers the
            // whole cut.
            Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Context menu copy: same flow as cut, but calls DoCopy on the deepest focused
        /// IEditSupport control.
        /// </summary>
        public void OnStandardContextMenuItem_Copy(System.Object sender, System.EventArgs e)
        {
            IEditSupport editSupport;

            // Copy could take a long time if many steps are selected.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Get the currently active and focused IEditSupport control
            editSupport = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
            // With no IEditSupport control in focus, the copy does nothing.
            if (editSupport != null)
            {
                editSupport.DoCopy();
            }

            Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Context menu paste: same flow as cut, delegating to DoPaste.
        /// </summary>
        public void OnStandardContextMenuItem_Paste(System.Object sender, System.EventArgs e)
        {
            IEditSupport editSupport;

            // Paste could take a long time if many steps are selected.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Get the currently active and focused IEditSupport control
            editSupport = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
            // Paste happens only when an IEditSupport control is in focus.
            if (editSupport != null)
            {
                editSupport.DoPaste();
            }

            Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Context menu delete: same flow as cut, delegating to DoDelete.
        /// </summary>
        public void OnStandardContextMenuItem_Delete(System.Object sender, System.EventArgs e)
        {
            IEditSupport editSupport;

            // Delete could take a long time if many steps are selected.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Get the currently active and focused IEditSupport control
            editSupport = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
            // Delete happens only when an IEditSupport control is in focus.
            if (editSupport != null)
            {
                editSupport.DoDelete();
            }

            Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Shows help for the deepest focused control that implements IHelpSupport, using that
        /// control's own help file path and help ID.
        /// </summary>
        public void OnHelpContextMenuItem_HelpTopic(System.Object sender, System.EventArgs e)
        {
            IHelpSupport helpSupport;

            // Could take a long time if many steps are selected.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Get the currently active and focused IHelpSupport control
            helpSupport = MiscUtil.GetDeepestActiveControlWithType<IHelpSupport>();
            if (helpSupport != null)
            {
                // The engine is passed with the control's help file and topic ID. With no
                // IHelpSupport control in focus, no help is shown.
                TSHelpManager.DisplayHelpTopic(Engine, helpSupport.HelpFilePath, helpSupport.HelpID);
            }

            Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Reports whether a control is the active form or any control on the chain of active
        /// controls below it. Example: if form F is active, F.ActiveControl is container S and
        /// S.ActiveControl is text box T, then for T the loop checks S (false), moves into S, then
        /// checks T (true) and stops.
        /// </summary>
        public static bool IsControlActive(Control control)
        {
            bool active = (Form.ActiveForm == control);
            IContainerControl cont = Form.ActiveForm as IContainerControl;
            // The walk stops when a match is found, or when the current container has no active
            // control, or when the active control is not itself an IContainerControl.
            while (!active && cont != null)
            {
                if (cont.ActiveControl != null)
                {
                    active = (cont.ActiveControl == control);
                    // Descending into the active control follows focus one nesting level deeper.
                    // `as` yields null for a leaf control, which ends the loop.
                    cont = cont.ActiveControl as IContainerControl;
                }
                else
                {
                    cont = null;
                }
            }
            return active;
        }
        /// <summary>
        /// Finds the StepSettingsPanel that contains the focused control, walking up through
        /// parents from the active form's ActiveControl. Returns null when no form is active, the
        /// form has no active control, or no control on the chain is a StepSettingsPanel.
        /// </summary>
        public static StepSettingsPanel GetActiveStepSettingsPanel()
        {
            // The search starts from the form's direct ActiveControl, not the deepest focused
            // control. The starting control itself is also tested, so a StepSettingsPanel that is
            // the active control is returned directly.
            Control initialControl = Form.ActiveForm != null ? Form.ActiveForm.ActiveControl : null;
            if (initialControl != null)
            {
                for (Control control = initialControl; control != null; control = control.Parent)
                {
                    if (control is StepSettingsPanel)
                        return control as StepSettingsPanel;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns whether the tool with the given key should be enabled, based on the current
        /// window, focus, privileges and pane state. Variables declared in case sections without
        /// braces (allEditSubsteps, activeDoc, seqDoc) are scoped to the whole switch, so their
        /// names cannot be reused in another case.
        /// </summary>
        internal bool NonCommandToolShouldBeEnabled(string toolKey)
        {
            // Starting at true means any key not handled below, and each case that only changes
            // visibility, reports enabled.
            bool result = true;
            switch (toolKey)
            {
                case "LAUNCH_QUICKDROP":
                    // QuickDrop is available only while the active MDI child is a sequence file
                    // window.
                    result = (this.ActiveMdiChild != null) && (this.ActiveMdiChild is SequenceFileDocument);
                    break;
                case "FIND_RESULTS_GOTO_LOCATION":
                    // Only the active form's direct ActiveControl is tested. The find results pane
                    // must itself be that control, not a control nested inside another container.
                    if (Form.ActiveForm != null && (Form.ActiveForm.ActiveControl is FindResultsPaneCtrl))
                    {
                        FindResultsPaneCtrl ctrl = Form.ActiveForm.ActiveControl as FindResultsPaneCtrl;
                        result = ctrl.CanGotoLocationOfSelectedItem();
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "CALL_STACK_GOTO_SEQUENCE_FILE":
                    // The call stack control decides from its own selected item whether a sequence
                    // file can be opened.
                    result = this.mCallStackCtrl.CanOpenSequenceFileForSelectedItem();
                    break;
                case "FILE_CLOSE":
                    // Close needs some MDI child window to be open, of any type.
                    result = this.ActiveMdiChild != null;
                    break;
                case "FILE_OPEN":
                    // Opening files is gated on the engine's privilege check for "*". Several
                    // other cases below use the same check.
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "RUN_FIRST_EXE_ENTRYPT":
                    {
                        result = false;
                        // Get the Commands for the first entrypoint execute command.
                        Commands commands = this.mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");

                        if (commands.Count > 0)
                        {
                            result = commands[0].Enabled;
                        }
                    }
                    break;
                case "RUN_SECOND_EXE_ENTRYPT":
                    {
                        result = false;
                        // Get the Commands for the second entrypoint execute command.
                        Commands commands = this.mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");

                        if (commands.Count > 1)
                        {
                            result = commands[1].Enabled;
                        }
                    }
                    break;
                case "VIEW_SEQFILE_PANES_SUBMENU":
                    {
                        // This case sets visibility instead of the result. The submenu is shown
                        // for a sequence file window, or for a type palette window whose file
                        // holder's document is a sequence file window. The method still returns
                        // true.
                        bool shouldBeVisible = false;
                        if (this.ActiveMdiChild is SequenceFileDocument)
                        {
                            shouldBeVisible = true;
                        }
                        else if (this.ActiveMdiChild is TypePalettesDocument)
                        {
                            TypePalettesDocument theDoc = this.ActiveMdiChild as TypePalettesDocument;
                            if (theDoc.FileHolder != null)
                            {
                                if (theDoc.FileHolder.Document is SequenceFileDocument)
                                {
                                    shouldBeVisible = true;
                                }
                            }
                        }
                        this.toolbarsMgr.Tools[toolKey].SharedProps.Visible = shouldBeVisible;
                    }
                    break;
                case "VIEW_EXEC_PANES_SUBMENU":
                    // The execution panes submenu is visible only while an execution window is
                    // active. The return value stays true.
                    this.toolbarsMgr.Tools[toolKey].SharedProps.Visible
                        = this.ActiveMdiChild is ExecutionDocument;
                    break;
                case "VIEW_HIERARCHY_PANES_SUBMENU":
                    // The hierarchy panes submenu is visible only while a sequence call graph
                    // window is active.
                    this.toolbarsMgr.Tools[toolKey].SharedProps.Visible
                        = this.ActiveMdiChild is SeqEdit.SequenceCallGraph.SequenceCallGraphDocument;
                    break;
                case "VIEW_TYPES":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "VIEW_STEPS_PANE":
                    // The steps pane can be shown for three kinds of window: a sequence file
                    // window, a type palette window holding a sequence file window, and an
                    // execution window. Each is checked against its own dock manager field. Any
                    // other window leaves the result false.
                    result = false;
                    if (this.ActiveMdiChild is SequenceFileDocument)
                    {
                        SequenceFileDocument doc = (SequenceFileDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mStepsListContainer);
                    }
                    else if (this.ActiveMdiChild is TypePalettesDocument)
                    {
                        TypePalettesDocument theDoc = this.ActiveMdiChild as TypePalettesDocument;
                        if (theDoc.FileHolder != null)
                        {
                            if (theDoc.FileHolder.Document is SequenceFileDocument)
                            {
                                SequenceFileDocument doc = (SequenceFileDocument)theDoc.FileHolder.Document;
                                result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mStepsListContainer);
                            }
                        }
                    }
                    else if (this.ActiveMdiChild is ExecutionDocument)
                    {
                        ExecutionDocument doc = (ExecutionDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mStepsListContainer);
                    }
                    break;
                case "VIEW_SEQUENCES_PANE":
                    // The sequences pane has no execution window case, so it stays disabled while
                    // an execution is the active window.
                    result = false;
                    if (this.ActiveMdiChild is SequenceFileDocument)
                    {
                        SequenceFileDocument doc = (SequenceFileDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mSequencesListContainer);
                    }
                    else if (this.ActiveMdiChild is TypePalettesDocument)
                    {
                        TypePalettesDocument theDoc = this.ActiveMdiChild as TypePalettesDocument;
                        if (theDoc.FileHolder != null)
                        {
                            if (theDoc.FileHolder.Document is SequenceFileDocument)
                            {
                                SequenceFileDocument doc = (SequenceFileDocument)theDoc.FileHolder.Document;
                                result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mSequencesListContainer);
                            }
                        }
                    }

                    break;
                case "VIEW_REPORT_PANE":
                    // The report pane exists only in execution windows.
                    result = false;
                    if (this.ActiveMdiChild is ExecutionDocument)
                    {
                        ExecutionDocument doc = (ExecutionDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mReportViewContainer);
                    }
                    break;
                case "VIEW_VARIABLES_PANE":
                    // The variables pane follows the same three window kinds as the steps pane,
                    // each using its own variables container.
                    result = false;
                    if (this.ActiveMdiChild is SequenceFileDocument)
                    {
                        SequenceFileDocument doc = (SequenceFileDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mVariablesContainer);
                    }
                    else if (this.ActiveMdiChild is TypePalettesDocument)
                    {
                        TypePalettesDocument theDoc = this.ActiveMdiChild as TypePalettesDocument;
                        if (theDoc.FileHolder != null)
                        {
                            if (theDoc.FileHolder.Document is SequenceFileDocument)
                            {
                                SequenceFileDocument doc = (SequenceFileDocument)theDoc.FileHolder.Document;
                                result = ShouldAllowViewDockablePane(doc.mDockMgr, doc.mVariablesContainer);
                            }
                        }
                    }
                    else if (this.ActiveMdiChild is ExecutionDocument)
                    {
                        ExecutionDocument doc = (ExecutionDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mVariablesContainer);
                    }
                    break;
                case "VIEW_GRAPH_PANE":
                    // The graph, legend and overview panes are checked only for sequence call
                    // graph windows.
                    result = false;
                    if (this.ActiveMdiChild is SequenceCallGraph.SequenceCallGraphDocument)
                    {
                        SequenceCallGraph.SequenceCallGraphDocument doc = (SequenceCallGraph.SequenceCallGraphDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mGraphContainer);
                    }
                    break;
                case "VIEW_LEGEND_PANE":
                    result = false;
                    if (this.ActiveMdiChild is SequenceCallGraph.SequenceCallGraphDocument)
                    {
                        SequenceCallGraph.SequenceCallGraphDocument doc = (SequenceCallGraph.SequenceCallGraphDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mLegendContainer);
                    }
                    break;
                case "VIEW_OVERVIEW_PANE":
                    result = false;
                    if (this.ActiveMdiChild is SequenceCallGraph.SequenceCallGraphDocument)
                    {
                        SequenceCallGraph.SequenceCallGraphDocument doc = (SequenceCallGraph.SequenceCallGraphDocument)this.ActiveMdiChild;
                        result = ShouldAllowViewDockablePane(doc.mDockManager, doc.mGraphOverviewContainer);
                    }
                    break;
                case "FIRST_EDIT_PANEL_OR_SUBSTEP":
                    // Enabled when the step settings pane can be shown and either step type tabs
                    // exist or the first edit substep is enabled. Example: with no tabs and
                    // substeps [disabled, enabled], the result is false, because only index 0 is
                    // checked.
                    List<EditSubstepInformation> allEditSubsteps = StepSettingsControl.GetEditSubsteps();
                    result = (ShouldAllowViewDockablePane(this.dockManager, StepSettingsControl)
                             && (StepSettingsControl.GetStepTypeTabs().Count > 0
                             || (allEditSubsteps.Count > 0 && allEditSubsteps[0].Enabled)));
                    break;
                case "EDIT_PANELS_AND_SUBSTEPS_LIST":
                    result = ShouldAllowViewDockablePane(this.dockManager, StepSettingsControl);
                    break;
                case "SPECIFY_MODULE":
                    // Specifying a module also needs the selected steps to have a module panel.
                    result = (ShouldAllowViewDockablePane(this.dockManager, StepSettingsControl)
                             && StepSettingsControl.SelectedStepsHasModulePanel);
                    break;
                case "VIEW_STEP_SETTINGS_PANE":
                    // This case and the docked pane cases that follow are each decided by whether
                    // the main form's dock manager allows showing that pane's control.
                    result = ShouldAllowViewDockablePane(this.dockManager, StepSettingsControl);
                    break;
                case "VIEW_CALLSTACK_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mCallStackCtrl);
                    break;
                case "VIEW_THREADS_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mThreadListCtrl);
                    break;
                case "VIEW_WATCH_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mWatchViewCtrl);
                    break;
                case "VIEW_WORKSPACE_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.workspacePaneCtrl);
                    break;
                case "VIEW_STEP_INSERT_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.stepInsertPaneCtrl);
                    break;
                case "VIEW_OUTPUT_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.outputPaneCtrl);
                    break;
                case "VIEW_WINDOWLIST_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.windowListPaneCtrl);
                    break;
                case "VIEW_FIND_RESULTS_1_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mFindResultsPaneCtrl_1);
                    break;
                case "VIEW_FIND_RESULTS_2_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mFindResultsPaneCtrl_2);
                    break;
                case "VIEW_ANALYZER_PANE":
                    result = ShouldAllowViewDockablePane(this.dockManager, this.mAnalyzerPane);
                    break;
                case "SEQEDIT_OPTIONS_DLG":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "FIND":
                    //unlike standalone default implementation for 
                    //find, this can be disabled if the document type does not wish to implement finding support
                    if (this.ActiveMdiChild != null && this.ActiveMdiChild is DocumentBase)
                        result = (this.ActiveMdiChild as DocumentBase).CanDoFind;
                    else
                        result = false;
                    break;
                case "FIND_IN_FILES":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "FIND_NEXT":
                // Find next and find previous share one rule: the privilege check first, then the
                // last active find results pane must exist and be able to move. Short-circuiting
                // means the pane is not looked up without the privilege.
                case "FIND_PREVIOUS":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    if (result)
                    {
                        FindResultsPaneCtrl activeFindResultsPaneCtrl = GetLastActiveFindResultsPaneCtrl();
                        result = activeFindResultsPaneCtrl != null && activeFindResultsPaneCtrl.CanGotoNextOrPrevious();
                    }
                    break;
                case "LOCK_UI_CONFIG":
                    // Locking the UI configuration needs the "ConfigApp" privilege rather than
                    // "*".
                    result = GetTSEngine().CurrentUserHasPrivilege("ConfigApp");
                    break;
                case "OPEN_WORKSPACE_FILE":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "CLOSE_WORKSPACE_FILE":
                    // Closing a workspace needs an open workspace file and the privilege.
                    result = (this.workspacePaneCtrl.WorkspaceFile != null) && GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "SAVE_CURRENT":
                    // Save follows focus. When the workspace pane is the form's active control, it
                    // refers to the workspace file. Otherwise it refers to the active MDI
                    // document, and it is false when no DocumentBase window is active.
                    if (this.ActiveControl == this.workspacePaneCtrl)
                    {
                        result = this.workspacePaneCtrl.FileHolder.CanSave();
                    }
                    else
                    {
                        DocumentBase doc = this.ActiveMdiChild as DocumentBase;
                        result = (doc != null) && doc.CanSave;
                    }
                    break;
                case "SAVE_AS_CURRENT":
                    // Save As uses the same focus rule as Save, asking the workspace file holder
                    // or the active document.
                    if (this.ActiveControl == this.workspacePaneCtrl)
                    {
                        result = this.workspacePaneCtrl.FileHolder.CanSaveAs();
                    }
                    else
                    {
                        DocumentBase doc = this.ActiveMdiChild as DocumentBase;
                        result = (doc != null) && doc.CanSaveAs;
                    }
                    break;
                case "WORKSPACE_MRU_LIST":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "SAVE_ALL":
                    // Save All is allowed only in Edit or Break mode, and only with the privilege.
                    result = ((this.ApplicationMode == MainForm.AppModes.Edit) || (this.ApplicationMode == MainForm.AppModes.Break))
                        && GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "CLOSE_ALL_WINDOWS":
                    // Close All Windows is always enabled, even with no windows open.
                    result = true;
                    break;
                case "HELP_TOPIC":
                    // The help topic tool matches the help handler above: it is enabled exactly
                    // when a focused control implements IHelpSupport.
                    result = (MiscUtil.GetDeepestActiveControlWithType<IHelpSupport>() != null);
                    break;
                case "EDIT_CUT":
                    {
                        // Each edit case asks the deepest focused IEditSupport control for the
                        // matching capability. It is false when no such control is in focus.
                        result = false;
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanCut();
                        }
                    }
                    break;
                case "EDIT_COPY":
                    {
                        result = false;
                        // Copy asks CanCopy on the same deepest IEditSupport control.
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanCopy();
                        }
                    }
                    break;
                case "EDIT_PASTE":
                    {
                        result = false;
                        // Paste asks CanPaste on the same deepest IEditSupport control.
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanPaste();
                        }
                    }
                    break;
                case "CREATE_SEQUENCE":
                case "CREATE_SEQUENCE_PREVIEW":
                case "EDIT_DELETE":
                    {
                        result = false;
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanDelete();
                        }
                    }
                    break;
                case "EDIT_RENAME":
                    {
                        result = false;
                        // Rename asks CanRename on the deepest IEditSupport control.
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanRename();
                        }
                    }
                    break;
                case "EDIT_SELECT_ALL":
                    {
                        result = false;
                        // Select All asks CanSelectAll on the deepest IEditSupport control.
                        IEditSupport editActiveControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                        if (editActiveControl != null)
                        {
                            result = editActiveControl.CanSelectAll();
                        }
                    }
                    break;
                case "SHOW_USERS":
                    // The user manager tool needs the configuration not to hide it, in addition to
                    // the privilege.
                    result = !GetConfigFile().HideUserManager
                        && GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "SHOW_PROFILER":
                    // The profiler button's state is decided entirely by ProfilerButtonIsEnabled.
                    result = ProfilerButtonIsEnabled();
                    break;
                case "SHOW_ANALYZER":
                case "SHOW_TYPES":
                case "SHOW_GLOBALS":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "NEW_WORKSPACE_FILE":
                    // Creating a workspace needs the "EditWorkspace" privilege, not "*".
                    result = GetTSEngine().CurrentUserHasPrivilege("EditWorkspace");
                    break;
                case "DIFF_SEQUENCE_FILE_WITH_DISK_VERSION":
                    // Comparing with the disk version needs a sequence file window whose file path
                    // is not empty. The `is` test runs before the cast, so the path is read only
                    // from a sequence file window.
                    result = (GetTSEngine().CurrentUserHasPrivilege("*")
                              && (this.ActiveMdiChild is SequenceFileDocument)
                              && (!String.IsNullOrEmpty((this.ActiveMdiChild as SequenceFileDocument).SequenceFile.Path)));
                    break;
                case "DIFF_SEQUENCE_FILE_WITH":
                    // Comparing with another file needs only the privilege and an active sequence
                    // file window. Unlike the case above, the path may be empty.
                    result = (GetTSEngine().CurrentUserHasPrivilege("*")
                              && (this.ActiveMdiChild is SequenceFileDocument));
                    break;
                case "SEQFILE_SEQLIST_SHOW_COMMENTS":
                    // Both sequence list display options need the "ConfigApp" privilege.
                    result = GetTSEngine().CurrentUserHasPrivilege("ConfigApp");
                    break;
                case "SEQFILE_SEQLIST_SHOW_REQUIREMENTS":
                    result = GetTSEngine().CurrentUserHasPrivilege("ConfigApp");
                    break;
                case "ADD_FILE_TO_WORKSPACE":
                    result = false;
                    // Enabled only when the active document has a file with a non-empty path, a
                    // workspace is open, the user may edit it, and the workspace does not already
                    // contain that path. Example: a file already listed in the workspace makes
                    // FindWorkspaceObject return non-null, and the result stays false.
                    DocumentBase activeDoc = this.ActiveMdiChild as DocumentBase;
                    if (activeDoc != null && activeDoc.PropertyObjectFile != null)
                    {
                        string path = activeDoc.PropertyObjectFile.Path;
                        if ((this.workspacePaneCtrl.WorkspaceFile != null) && (path.Length > 0) && this.workspacePaneCtrl.FileHolder.CurrentUserHasEditPrivilege)
                        {
                            WorkspaceObject wo;
                            wo = this.workspacePaneCtrl.WorkspaceFile.FindWorkspaceObject(path);
                            if (wo == null)
                            {
                                result = true;
                            }
                        }
                    }
                    break;
                case "RESET_UI_CONFIG":
                    result = GetTSEngine().CurrentUserHasPrivilege("ConfigApp");
                    break;
                case "CUSTOMIZE_TOOLBAR_AND_MENUS":
                    // Customization needs "ConfigApp" and an unlocked UI configuration. A locked
                    // configuration still allows customization when the toolbar customization lock
                    // is off.
                    result = this.Engine.CurrentUserHasPrivilege("ConfigApp") &&
                             (mLayoutManager.mPersistedSettings.mLockUIConfig == false ||
                              mLayoutManager.mPersistedSettings.mLockUIConfig_Toolbar_Customization == false);
                    break;
                case "NAV_BACK":
                    // Back and forward are enabled when the current document's navigation list in
                    // that direction has entries.
                    result = GetCurrentDocNavList(true).Count > 0;
                    break;
                case "NAV_FORWARD":
                    result = GetCurrentDocNavList(false).Count > 0;
                    break;
                case "GET_LATEST_VERSION":
                    // This source control case and those below are decided by the workspace pane
                    // for the matching standard command.
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_GetLatest);
                    break;
                case "CHECK_OUT":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_CheckOut);
                    break;
                case "CHECK_IN":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_CheckIn);
                    break;
                case "UNDO_CHECK_OUT":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_UndoCheckout);
                    break;
                case "ADD_TO_SOURCE_CONTROL":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_Add);
                    break;
                case "REMOVE_FROM_SOURCE_CONTROL":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_Remove);
                    break;
                case "SC_SHOW_HISTORY":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_ShowHistory);
                    break;
                case "SC_SHOW_DIFFERENCES":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_ShowDifferences);
                    break;
                case "SCC_PROPERTIES":
                    result = this.workspacePaneCtrl.GetSCCItemShouldBeEnabled(SourceControlCommands.StandardCmd_ShowProperties);
                    break;
                case "SC_REFRESH_ALL":
                    // Refresh all, provider options and running source control need only an open
                    // workspace file.
                    result = (this.workspacePaneCtrl.WorkspaceFile != null);
                    break;
                case "SCC_PROVIDER_OPTIONS":
                    result = (this.workspacePaneCtrl.WorkspaceFile != null);
                    break;
                case "RUN_SCC":
                    result = (this.workspacePaneCtrl.WorkspaceFile != null);
                    break;
                case "DISPLAY_HIERARCHY_FOR_SEQUENCE":
                    result = false;
                    // With the privilege and a sequence file window, the result defaults to true.
                    // It narrows to needing at least one selected sequence only when the focused
                    // control inside the window is named "mSequencesListContainer". The test
                    // matches by name, so renaming that control changes this behavior.
                    if (GetTSEngine().CurrentUserHasPrivilege("*") &&
                        this.ActiveMdiChild is SequenceFileDocument)
                    {
                        result = true;
                        //check that the active control is the sequencesListContainer
                        if (this.ActiveMdiChild.ActiveControl != null &&
                            this.ActiveMdiChild.ActiveControl.Name == "mSequencesListContainer")
                        {
                            SequenceFileDocument doc = (SequenceFileDocument)this.ActiveMdiChild;
                            result = doc.mSeqFileMgr.SelectedSequences.Count > 0;
                        }
                    }
                    break;
                case "DISPLAY_HIERARCHY_VIEW":
                    result = GetTSEngine().CurrentUserHasPrivilege("*");
                    break;
                case "DISPLAY_HIERARCHY_VIEW_USING_MENU":
                    result = false;
                    // Enabled when the active sequence file has a model sequence file. The path
                    // returned through tempFilePath is not used.
                    SequenceFileDocument seqDoc = this.ActiveMdiChild as SequenceFileDocument;
                    if (seqDoc != null)
                    {
                        string tempFilePath;
                        result = (seqDoc.SequenceFile.GetModelSequenceFile(out tempFilePath) != null);
                    }
                    break;

                case "NEW_ANALYZER_PROJECT":
                    // The analyzer cases take their state directly from mAnalyzerSupport
                    // properties.
                    result = mAnalyzerSupport.NewProjectEnabled;
                    break;

                case "OPEN_ANALYZER_PROJECT":
                    result = mAnalyzerSupport.OpenProjectEnabled;
                    break;

                case "ANALYZER_START_ANALYSIS":
                    result = mAnalyzerSupport.StartAnalysisEnabled;
                    break;

                case "ANALYZER_STOP_ANALYSIS":
                    result = mAnalyzerSupport.StopAnalysisEnabled;
                    break;

                case "ANALYZER_SETTINGS":
                    result = mAnalyzerSupport.AnalysisSettingsDialogEnabled;
                    break;

                case "ANALYZER_RULE_EDITOR":
                    result = mAnalyzerSupport.RuleEditorDialogEnabled;
                    break;

                case "ANALYZER_ANALYZE_BEFORE_RUNNING":
                    result = mAnalyzerSupport.AnalyzeBeforeRunningEnabled;
                    break;

                case "VIEW_ANALYZER_DOCUMENT_PANES_SUBMENU":
                    // The analyzer panes submenu is visible only while an analyzer window is
                    // active. The return value stays true.
                    this.toolbarsMgr.Tools[toolKey].SharedProps.Visible
                        = this.ActiveMdiChild is AnalyzerDocument;
                    break;

                case "VIEW_ANALYZER_DOCUMENT_FILES_PANE":
                    // The analyzer files and rules panes take their availability from
                    // mAnalyzerSupport.
                    result = mAnalyzerSupport.CanViewAnalyzerDocumentFilesPane;
                    break;

                case "VIEW_ANALYZER_DOCUMENT_RULES_PANE":
                    result = mAnalyzerSupport.CanViewAnalyzerDocumentRulesPane;
                    break;

                // Unlisted keys fall through here and keep the initial true.
                default:
                    break;
            }

            // Every case ends in a break, so this single return carries each case's result.
            return result;
        }
    }
}
