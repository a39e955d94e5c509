/*
 * Builds, refreshes and removes the entry-point items that the sequence editor adds to its toolbar
 * menus at run time. GetExecutionEntryPoints lists the entry-point sequences of a file's process
 * model. CreateEntryPointMenuItemsForMenu finds placeholder tools in a popup menu by key and, for
 * each, makes new button tools from TestStand commands or from that list. It registers them in the
 * shared toolbars manager under keys made unique by mNextEntryPointMenuItemKeyUniqueifier and
 * inserts them before the placeholder. The delete methods remove tools by key prefix.
 * Internal_UpdateTools copies caption, enabled, visible, icon, shortcut and toggle state from each
 * tool's commands, and ToolsNeedUpdating checks the same properties so a visible-only update can
 * return early when nothing differs.
 */
using System;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
    public partial class MenuManager
    {
        /// <summary>
        /// The list is built from the model sequence file returned for sequenceFile, so each index
        /// is a position in the model file, not in sequenceFile. If there is no model file, the
        /// list comes back empty. For example, a model holding [MainSequence, Test UUTs (entry
        /// point), Single Pass (entry point)] yields ("Test UUTs", 1) and ("Single Pass", 2).
        /// </summary>
        public static System.Collections.Generic.List<ExecutionEntryPointInfo> GetExecutionEntryPoints( NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile )
        {
            string fullFilePath;
            var list = new System.Collections.Generic.List<ExecutionEntryPointInfo>();
            NationalInstruments.TestStand.Interop.API.SequenceFile seqFileToUse = sequenceFile.GetModelSequenceFile( out fullFilePath );
            if( seqFileToUse != null )
            {
                // The model counts as read-only only when its protection level is locked and the
                // file is also currently locked; either condition alone does not hide anything.
                bool fileIsReadOnly = ( seqFileToUse.AsPropertyObjectFile().Protection == NationalInstruments.TestStand.Interop.API.FileProtectionLevels.fileProtectionLocked ) && seqFileToUse.AsPropertyObjectFile().Locked;
                bool showHiddenProperties = MainForm.GetTSEngine().ShowHiddenProperties; // If false, we don't show UI Messages, IMAQ Vision entrypoints in the menu
                int count = seqFileToUse.NumSequences;
                for( int sequenceIndex = 0; sequenceIndex < count; sequenceIndex++ )
                {
                    var sequence = seqFileToUse.GetSequence( sequenceIndex );
                    // The flags are read on the sequence's own property object (empty lookup
                    // string). The result is true when either the UI-message flag or the IMAQ
                    // Vision flag is set.
                    bool sequenceIsAHiddenStandardEntryPoint = ( sequence.AsPropertyObject().GetFlags( "", 0 ) & ( NationalInstruments.TestStand.Interop.API.PropertyFlags.kPropFlagIsUIMessageUIEntryPoint | NationalInstruments.TestStand.Interop.API.PropertyFlags.kPropFlagIsIMAQVisionUIEntryPoint ) ) != 0;
                    bool sequenceIsAnEntryPoint = ( sequence.Type == NationalInstruments.TestStand.Interop.API.SequenceTypes.SequenceContextEntryPoint );
                    if( sequenceIsAnEntryPoint )
                    {
                        // Worked cases: a plain entry point is always added. A flagged one is
                        // added only when hidden properties are shown and the model is not
                        // read-only. With ShowHiddenProperties true but a locked model, it is left
                        // out.
                        if( ( !sequenceIsAHiddenStandardEntryPoint ) || ( showHiddenProperties && !fileIsReadOnly ) ) // If these 2 conditions are both true, then don't show this UI ( Hidden ) entry point
                            list.Add( new ExecutionEntryPointInfo( sequence.Name, sequenceIndex ) );
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Read-only counterpart of Internal_UpdateTools. It returns true at the first tool whose
        /// shown state differs from what an update would write, and false when none differ or the
        /// collection is empty. It must compare the same properties the update writes, or the early
        /// return there would skip needed updates.
        /// </summary>
        bool ToolsNeedUpdating(Infragistics.Win.UltraWinToolbars.ToolsCollectionBase tools, bool visibleOnly)
        {
            foreach (Infragistics.Win.UltraWinToolbars.ToolBase tool in tools)
            {
                if (!visibleOnly || HasToolInstanceShowing(tool)) // If the menu item has no instance showing, we don't need to update it. Just skip it.
                {
                    object tag;
                    // A non-null result means the tool is driven by TestStand commands. The tag
                    // may carry a keyboard shortcut for it. A null result sends the check to the
                    // main form below.
                    NationalInstruments.TestStand.Interop.UI.Commands commands = GetCommandsFromKey( tool.Key, out tag );
                    if( null != commands)
                    {
                        // The update writes this tag into CustomizedShortcut, so a mismatch with
                        // the resolved shortcut means the update has not yet been applied.
                        if( ( tag is System.Windows.Forms.Shortcut ) && ( ( System.Windows.Forms.Shortcut )tag != tool.ShortcutResolved ) )
                            return true;
                        if (tool is Infragistics.Win.UltraWinToolbars.ListTool)
                        {
                            bool defined;
                            // The caption comes from the string resources keyed by the tool key.
                            // It is compared only when a resource is defined; otherwise the list
                            // tool's caption is left as it is.
                            string caption = MainForm.RString( "SEQEDIT_MENUS" /*=="SeqEdit_Menus"*/, tool.Key, out defined );
                            if( defined && ( tool.SharedProps.Caption != caption ) )
                                return true;

                            Infragistics.Win.UltraWinToolbars.ListTool listTool = tool as Infragistics.Win.UltraWinToolbars.ListTool;
                            // Counts are compared before the loop so that ListToolItems[i] below
                            // never runs past the end of the list items.
                            if (commands.Count != listTool.ListToolItems.Count)
                                return true;

                            int i = 0;
                            foreach( NationalInstruments.TestStand.Interop.UI.Command cmd in commands )
                            {
                                // The selected index must match the position of a command that is
                                // toggled on. For commands [A, B toggled on, C], the list tool
                                // needs SelectedItemIndex 1.
                                if (cmd.IsToggle && cmd.ToggleState)
                                {
                                    if (listTool.SelectedItemIndex != i)
                                        return true;
                                }
                                if (listTool.ListToolItems[i].Text != cmd.GetDisplayName("&", /*shouldIncludeAccelerator*/ false))
                                    return true;
                                // Each command's Enabled is compared with the single Enabled
                                // property of the whole list tool, so any command that differs
                                // from it reports a change.
                                if( tool.SharedProps.Enabled != cmd.Enabled )
                                    return true;
                                i++;
                            }
                        }
                        else if( commands.Count > 0 )
                        {
                            // For a non-list tool, only the first command decides caption,
                            // enabled, visible, icon and checked state. With no commands, the tool
                            // is not checked at all.
                            if( tool.SharedProps.Caption != commands[ 0 ].GetDisplayName( "&", /*shouldIncludeAccelerator*/ false ) )
                                return true;
                            if( tool.SharedProps.Enabled != commands[ 0 ].Enabled )
                                return true;
                            if( tool.SharedProps.Visible != commands[ 0 ].Visible )
                                return true;
                            // An empty IconName is treated as null so that a tool with no image
                            // counts as matching a command with no icon.
                            string desiredIconName = null;
                            if ( !System.String.IsNullOrEmpty( commands[ 0 ].IconName ) )
                                desiredIconName = commands[ 0 ].IconName;
                            // The image is compared as a string; any image that is not a string
                            // reads as null here.
                            if ( desiredIconName != ( tool.SharedProps.AppearancesSmall.Appearance.Image as string ) )
                                return true;
                            // A toggle command is expected to sit on a StateButtonTool. The update
                            // makes the same cast when it sets Checked.
                            if( commands[ 0 ].IsToggle && ( ( Infragistics.Win.UltraWinToolbars.StateButtonTool )tool ).Checked != commands[ 0 ].ToggleState )
                                return true;
                        }
                    }
                    else
                    {
                        // Tools with no commands are compared by the main form, which also updates
                        // them in UpdateNonCommandToolItem.
                        if( MainForm.GetMainForm().NonCommandToolItemNeedsUpdating( tool ) )
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// visibleOnly limits the work to tools with a shown instance; shortcutKeyOnly limits it to
        /// tools that resolve to a shortcut. When visibleOnly is false, there is no pre-check and
        /// every matching tool is rewritten.
        /// </summary>
        void Internal_UpdateTools( Infragistics.Win.UltraWinToolbars.ToolsCollectionBase tools, bool visibleOnly, bool shortcutKeyOnly )
        {
            // The pre-check always runs with visibleOnly true and ignores shortcutKeyOnly. It can
            // therefore report a difference in a tool that this pass then skips for having no
            // shortcut.
            if( visibleOnly && !ToolsNeedUpdating( tools, /*visibleOnly*/ true ) )
                return;

            // Everything below, including the list rebuild, runs while painting is disabled.
            using( new DisablePaintWhileUpdating() ) // Disable repaint while the menus update, so the user doesn't see the menu flicker
            {
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in tools )
                {
                    if( !visibleOnly || HasToolInstanceShowing( tool ) ) // If the menu item has no instance showing, we don't need to update it. Just skip it.
                    {
                        if( ( !shortcutKeyOnly ) || ( tool.ShortcutResolved != System.Windows.Forms.Shortcut.None ) ) // If we are in shortcut key only mode, only update menu items that define a shortcut key
                        {
                            object tag;
                            NationalInstruments.TestStand.Interop.UI.Commands commands = GetCommandsFromKey( tool.Key, out tag );
                            if( null != commands)
                            {
                                // This is the value ToolsNeedUpdating compares against
                                // ShortcutResolved.
                                if( tag is System.Windows.Forms.Shortcut )
                                    tool.SharedProps.CustomizedShortcut = ( System.Windows.Forms.Shortcut )tag;
                                if (tool is Infragistics.Win.UltraWinToolbars.ListTool)
                                {
                                    bool defined;
                                    string caption = MainForm.RString( "SEQEDIT_MENUS" /*=="SeqEdit_Menus"*/, tool.Key, out defined );
                                    if( defined )
                                        tool.SharedProps.Caption = caption;

                                    Infragistics.Win.UltraWinToolbars.ListTool listTool = tool as Infragistics.Win.UltraWinToolbars.ListTool;
                                    // The list items are rebuilt from scratch on every update,
                                    // each with an empty key and the display name without its
                                    // accelerator marker.
                                    listTool.ListToolItems.Clear();
                                    int i = 0;
                                    // -1 means no command is toggled on. If several are toggled
                                    // on, the last one's position wins.
                                    int checkedItemIndex = -1;
                                    foreach (NationalInstruments.TestStand.Interop.UI.Command cmd in commands)
                                    {
                                        if (cmd.IsToggle && cmd.ToggleState)
                                            checkedItemIndex = i;
                                        listTool.ListToolItems.Add("", cmd.GetDisplayName("&", false), false);
                                        // Enabled is set once per command on the whole list tool,
                                        // so it ends up with the last command's value.
                                        tool.SharedProps.Enabled = cmd.Enabled;
                                        i++;
                                    }
                                    if (checkedItemIndex >= 0)
                                    {
                                        // The flag is true only for the span of the two selection
                                        // assignments. Other code can read it there to tell this
                                        // programmatic change from a user's.
                                        doNotExecute_WorkAround_StateButtonToolBug = true;
                                        // We use a WorkAround because ListTools with state buttons have a bug.
                                        listTool.SelectedItemIndex = -1; // temporarily select a different item so that we can set the desired item to true.
                                        listTool.SelectedItemIndex = checkedItemIndex;
                                        doNotExecute_WorkAround_StateButtonToolBug = false;
                                    }
                                }
                                else if( commands.Count > 0 )
                                {
                                    // As in ToolsNeedUpdating, only the first command drives a
                                    // non-list tool.
                                    tool.SharedProps.Caption = commands[ 0 ].GetDisplayName( "&", /*shouldIncludeAccelerator*/ false );
                                    tool.SharedProps.Enabled = commands[ 0 ].Enabled;
                                    tool.SharedProps.Visible = commands[ 0 ].Visible;
                                    string desiredIconName = null;
                                    if ( !System.String.IsNullOrEmpty( commands[ 0 ].IconName ) )
                                        desiredIconName = commands[ 0 ].IconName;
                                    // Image and DisplayStyle are written only when the icon
                                    // actually changes. A tool without an icon is switched to
                                    // text-only, and a tool with one goes back to the default
                                    // style.
                                    if ( desiredIconName != ( tool.SharedProps.AppearancesSmall.Appearance.Image as string ) )
                                    {
                                        tool.SharedProps.AppearancesSmall.Appearance.Image = desiredIconName;
                                        if( desiredIconName != null )
                                            tool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.Default;
                                        else
                                            tool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.TextOnlyAlways;
                                    }
                                    if ( commands[ 0 ].IsToggle )
                                    {
                                        // Same flag as for the list tool, raised only while
                                        // Checked is set from the toggle state.
                                        doNotExecute_WorkAround_StateButtonToolBug = true;
                                        ( ( Infragistics.Win.UltraWinToolbars.StateButtonTool )tool ).Checked = commands[ 0 ].ToggleState;
                                        doNotExecute_WorkAround_StateButtonToolBug = false;
                                    }
                                }
                            }
                            else
                            {
                                MainForm.GetMainForm().UpdateNonCommandToolItem( tool );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only this menu's tools are scanned, but each match is removed from the manager's root
        /// Tools collection. Because the CommandKind_RunEntryPoint prefix also matches the two
        /// longer OnSelectedSteps prefixes, those first two tests pick up nothing the third would
        /// not.
        /// </summary>
        void DeleteEntryPointMenuItemsForMenu( Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenu )
        {
            // Workaround future Infragistics 2006_3 bug that won't allow us to delete the menu item with the index enumerator open. In this case, we'll first
            // get an array list of menu items to delete, and then, after we close the index enumerator, delete them..
            using( new DisablePaintWhileUpdating() ) // Disable repaint while the menus update(flash)
            {
                // Matches are collected first and removed only after the enumeration of
                // popupMenu.Tools has ended.
                System.Collections.IList toolsToDelete = new System.Collections.ArrayList();

                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in popupMenu.Tools )
                {
                    if( tool.Key.StartsWith( "CommandKind_RunEntryPointOnSelectedSteps", System.StringComparison.Ordinal ) )
                        toolsToDelete.Add( tool );
                    else if( tool.Key.StartsWith( "CommandKind_LoopEntryPointOnSelectedSteps", System.StringComparison.Ordinal ) )
                        toolsToDelete.Add( tool );
                    else if( tool.Key.StartsWith( "CommandKind_RunEntryPoint", System.StringComparison.Ordinal ) )
                        toolsToDelete.Add( tool );
                    else if( tool.Key.StartsWith( "DisplayGraphUsingEntryPoint", System.StringComparison.Ordinal ) )
                        toolsToDelete.Add( tool );
                }

                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in toolsToDelete )
                {
                    // Clearing Tag drops the tool's reference to its Command or entry-point index
                    // before removal.
                    tool.SharedProps.Tag = null;
                    MainForm.GetMainForm().toolbarsMgr.Tools.Remove( tool );
                }
            }
        }

        /// <summary>
        /// Same removal as DeleteEntryPointMenuItemsForMenu, but it scans every tool in the manager
        /// rather than one menu, and it does not disable painting.
        /// </summary>
        void DeleteAllEntryPointMenuItems()
        {
            // Workaround future Infragistics 2006_3 bug that won't allow us to delete the menu item with the index enumerator open. In this case, we'll first
            // get an array list of menu items to delete, and then, after we close the index enumerator, delete them..
            System.Collections.IList toolsToDelete = new System.Collections.ArrayList();

            foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in MainForm.GetMainForm().toolbarsMgr.Tools )
            {
                if( tool.Key.StartsWith( "CommandKind_RunEntryPointOnSelectedSteps", System.StringComparison.Ordinal ) )
                    toolsToDelete.Add( tool );
                else if( tool.Key.StartsWith( "CommandKind_LoopEntryPointOnSelectedSteps", System.StringComparison.Ordinal ) )
                    toolsToDelete.Add( tool );
                else if( tool.Key.StartsWith( "CommandKind_RunEntryPoint", System.StringComparison.Ordinal ) )
                    toolsToDelete.Add( tool );
                else if( tool.Key.StartsWith( "DisplayGraphUsingEntryPoint", System.StringComparison.Ordinal ) )
                    toolsToDelete.Add( tool );
            }

            foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in toolsToDelete )
            {
                tool.SharedProps.Tag = null;
                MainForm.GetMainForm().toolbarsMgr.Tools.Remove( tool );
            }
        }

        /// <summary>
        /// This works only on the active MDI child. If that is not a SequenceFileDocument or has no
        /// entry points, nothing is added. Each new button's Tag holds the entry point's index in
        /// the model file, while command-based items hold a Command.
        /// </summary>
        void CreateExecEntryPointMenuItemsForCallGraphAtMenuLocation( Infragistics.Win.UltraWinToolbars.ToolBase currMenuItem )
        {
            System.Collections.Generic.List<ExecutionEntryPointInfo> entryPoints = null;
            SequenceFileDocument document = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if( document != null )
                entryPoints = GetExecutionEntryPoints( document.SequenceFile );
            if( ( entryPoints != null ) && ( entryPoints.Count > 0 ) )
            {
                System.Collections.Generic.List<string> addedToolKeys = new System.Collections.Generic.List<string>();
                foreach( ExecutionEntryPointInfo info in entryPoints )
                {
                    // The key is the prefix, the sequence name, then the shared counter's text.
                    // The counter is incremented after every item in both create methods, so two
                    // entry points with the same name still get distinct keys.
                    string key = "DisplayGraphUsingEntryPoint_" + info.mSequenceName + NationalInstruments.TestStand.TSUtils.MiscUtil.UIntToString( mNextEntryPointMenuItemKeyUniqueifier, false );
                    mNextEntryPointMenuItemKeyUniqueifier++;
                    Infragistics.Win.UltraWinToolbars.ToolBase tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( key );
                    tool.SharedProps.Caption = info.mSequenceName;
                    tool.SharedProps.Enabled = true;
                    tool.SharedProps.Tag = info.mIndex;
                    tool.SharedProps.ShowInCustomizer = false;
                    // The tool has to be in the manager's root collection before its key can be
                    // inserted into a menu below.
                    MainForm.GetMainForm().toolbarsMgr.Tools.Add( tool );
                    addedToolKeys.Add( tool.Key );
                }

                if( addedToolKeys.Count > 0 )
                {
                    // Inserting at the placeholder's index puts the new items just before it.
                    // Marking the first one IsFirstInGroup starts a separate group for the block.
                    currMenuItem.OwningMenu.Tools.InsertToolRange( currMenuItem.OwningMenu.Tools.IndexOf( currMenuItem.Key ), addedToolKeys.ToArray() );
                    currMenuItem.OwningMenu.Tools[ addedToolKeys[ 0 ] ].InstanceProps.IsFirstInGroup = true;
                }
            }
        }


        /// <summary>
        /// Nothing happens unless the placeholder sits on a menu. InsertKind fills the commands for
        /// cmdKind using the active manager, the owning menu's caption and the comma-separated list
        /// of top-level menu names.
        /// </summary>
        void CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds cmdKind, string allToplevelMenuNames, Infragistics.Win.UltraWinToolbars.ToolBase currMenuItem )
        {
            if( ( currMenuItem.Owner != null ) && ( currMenuItem.OwnerIsMenu ) )
            {
                // Only these two kinds get a copied shortcut and an entry-point icon in the loop
                // below.
                bool isRunFirstOrSecondCommand = ( cmdKind == NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunEntryPoint ) || ( cmdKind == NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunUUT );
                // We want to give a keyboard shortcut to Run First Entry Point (CTRL+T) and Run Second Entry Point (CTRL+Y)...
                // ... but we don't want to show the keyboard shortcut in the Run/Loops On xx Step menus, only when Loop Options Dialog is closed.

                int firstEntryPointIndex = 0;
                NationalInstruments.TestStand.Interop.UI.Commands commands = MainForm.GetMainForm().mApplicationManager.NewCommands(); // Get all the menu items
                commands.InsertKind( cmdKind, MainForm.GetMainForm().GetActiveManager(), -1, ( ( Infragistics.Win.UltraWinToolbars.ToolBase )( ( currMenuItem as Infragistics.Win.UltraWinToolbars.ToolBase ).OwningMenu ) ).SharedProps.Caption, allToplevelMenuNames,out firstEntryPointIndex );

                System.Collections.ArrayList addedToolKeys = new System.Collections.ArrayList();
                foreach( NationalInstruments.TestStand.Interop.UI.Command cmd in commands )
                {
                    // The key starts with the command's Kind name, which is what the delete
                    // methods match on, followed by the unique counter.
                    string key = cmd.Kind.ToString() + NationalInstruments.TestStand.TSUtils.MiscUtil.UIntToString( mNextEntryPointMenuItemKeyUniqueifier, false );
                    mNextEntryPointMenuItemKeyUniqueifier++;
                    Infragistics.Win.UltraWinToolbars.ToolBase tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( key );
                    tool.SharedProps.Caption = cmd.GetDisplayName( "&", /*shouldIncludeAccelerator*/ false );
                    tool.SharedProps.Enabled = cmd.Enabled;
                    // Tag keeps the Command itself for use when the item is chosen.
                    tool.SharedProps.Tag = cmd;
                    tool.SharedProps.ShowInCustomizer = false;
                    MainForm.GetMainForm().toolbarsMgr.Tools.Add( tool );

                    if( isRunFirstOrSecondCommand )
                    {
                        // Entry point 0 takes whatever shortcut the fixed tool
                        // RUN_FIRST_EXE_ENTRYPT currently resolves to, and 1 takes that of
                        // RUN_SECOND_EXE_ENTRYPT. Later entry points get none. Both fixed tools
                        // must exist in the manager, or the indexer lookup fails.
                        if( cmd.EntryPointIndex == 0 )
                            tool.SharedProps.CustomizedShortcut = MainForm.GetMainForm().toolbarsMgr.Tools[ "RUN_FIRST_EXE_ENTRYPT" ].ShortcutResolved;
                        else if( cmd.EntryPointIndex == 1 )
                            tool.SharedProps.CustomizedShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["RUN_SECOND_EXE_ENTRYPT"].ShortcutResolved;
                        // The icon is set for every run command, whatever its entry point index.
                        tool.SharedProps.AppearancesSmall.Appearance.Image = GetExecutionEntryPointIconName(cmd);
                    }

                    addedToolKeys.Add( tool.Key );
                }

                if( addedToolKeys.Count > 0 )
                {
                    // The keys are copied from the ArrayList into a string array because
                    // InsertToolRange takes a string array.
                    string[] keysStringArray = new string[ addedToolKeys.Count ];
                    addedToolKeys.CopyTo( keysStringArray, 0 );

                    currMenuItem.OwningMenu.Tools.InsertToolRange( currMenuItem.OwningMenu.Tools.IndexOf( currMenuItem.Key ), keysStringArray );
                    currMenuItem.OwningMenu.Tools[ keysStringArray[ 0 ] ].InstanceProps.IsFirstInGroup = true;
                }
            }
        }

        /// <summary>
        /// The display name is taken without an accelerator marker and compared for exact equality
        /// with the localized "Test UUTs" and "Single Pass" model strings. A RunSequence command
        /// gets the run-sequence icon. Anything else keeps the general entry-point icon set first.
        /// </summary>
        public static string GetExecutionEntryPointIconName(NationalInstruments.TestStand.Interop.UI.Command command)
        {
            string iconName = "NI_UIControls\\dbg_run_entrypt.ico";

            string displayName = command.GetDisplayName(string.Empty, false);
            if (displayName == MainForm.RString("MODEL", "TEST_UUTS" /*== "Test UUTs"*/))
                iconName = "NI_UIControls\\RunUUT.ico";
            else if (displayName == MainForm.RString("MODEL", "SINGLE_PASS" /*== "Single Pass"*/))
                iconName = "NI_UIControls\\RunSingle.ico";
            else if (command.Kind == NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunSequence)
                iconName = "NI_UIControls\\dbg_run_sequence.ico";
            return iconName;
        }

        /// <summary>
        /// Placeholders are gathered first because each create call inserts into popupMenu.Tools,
        /// which must not change during the scan. Groups are then created in a fixed order:
        /// execution, configuration, run on selected steps, loop on selected steps, call graph, and
        /// last the default execution (RunUUT) and default configuration (ConfigureUUT) spots.
        /// </summary>
        void CreateEntryPointMenuItemsForMenu( Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenu )
        {
            using( new DisablePaintWhileUpdating() ) // Disable repaint while the menus update(flash)
            {
                string allToplevelMenuNames = "";
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in MainForm.GetMainForm().toolbarsMgr.Tools )
                {
                    if( tool is Infragistics.Win.UltraWinToolbars.PopupMenuTool )
                    {
                        // A comma goes only between names: menus captioned File, Edit and Execute
                        // give "File,Edit,Execute", a single menu gives no comma, and no menus
                        // give an empty string.
                        if( allToplevelMenuNames != "" )
                            allToplevelMenuNames += ",";
                        allToplevelMenuNames += tool.SharedProps.Caption;
                    }
                }
                System.Collections.ArrayList execEntryPointGroupAtLocationKeyList = new System.Collections.ArrayList();
                System.Collections.ArrayList configEntryPointGroupAtLocationKeyList = new System.Collections.ArrayList();
                System.Collections.ArrayList runSelStepsEntryPointGroupAtLocationKeyList = new System.Collections.ArrayList();
                System.Collections.ArrayList loopSelStepsEntryPointGroupAtLocationKeyList = new System.Collections.ArrayList();
                System.Collections.ArrayList displaySelSubStepsEntryPointGroupAtLocationKeyList = new System.Collections.ArrayList();
                Infragistics.Win.UltraWinToolbars.ToolBase defaultLocationExecEntryPointMenuItem = null;
                Infragistics.Win.UltraWinToolbars.ToolBase defaultLocationConfigEntryPointMenuItem = null;
                // Keys must match exactly; other tools are ignored. The placeholders stay in the
                // menu, and new items are inserted before them.
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in popupMenu.Tools )
                {
                    switch( tool.Key )
                    {
                        // If several tools carry this key, only the last one found is used, and
                        // the same holds for DefaultConfigEntryPointLoc.
                        case "DefaultExeEntryPointLoc":
                            defaultLocationExecEntryPointMenuItem = tool;
                            break;
                        case "ExeEntryPointLoc":
                            execEntryPointGroupAtLocationKeyList.Add( tool );
                            break;
                        case "DefaultConfigEntryPointLoc":
                            defaultLocationConfigEntryPointMenuItem = tool;
                            break;
                        case "ConfigEntryPointLoc":
                            configEntryPointGroupAtLocationKeyList.Add( tool );
                            break;
                        case "RunSelectedStepsUsingEntryPointsLoc":
                            runSelStepsEntryPointGroupAtLocationKeyList.Add( tool );
                            break;
                        case "LoopOnSelectedStepsUsingEntryPointsLoc":
                            loopSelStepsEntryPointGroupAtLocationKeyList.Add( tool );
                            break;
                        case "DisplayHierarchyUsingEntryPointsLoc":
                            displaySelSubStepsEntryPointGroupAtLocationKeyList.Add( tool );
                            break;
                    }
                }
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in execEntryPointGroupAtLocationKeyList )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunEntryPoint, allToplevelMenuNames, tool );
                }
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in configEntryPointGroupAtLocationKeyList )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_ConfigureEntryPoint, allToplevelMenuNames, tool );
                }
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in runSelStepsEntryPointGroupAtLocationKeyList )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunEntryPointOnSelectedSteps, allToplevelMenuNames, tool );
                }
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in loopSelStepsEntryPointGroupAtLocationKeyList )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps, allToplevelMenuNames, tool );
                }
                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in displaySelSubStepsEntryPointGroupAtLocationKeyList )
                {
                    CreateExecEntryPointMenuItemsForCallGraphAtMenuLocation( tool );
                }
                // Default placeholders are filled after all grouped ones, with RunUUT and
                // ConfigureUUT kinds instead of the per-entry-point kinds.
                if( defaultLocationExecEntryPointMenuItem != null )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_RunUUT, allToplevelMenuNames, defaultLocationExecEntryPointMenuItem );
                }
                if( defaultLocationConfigEntryPointMenuItem != null )
                {
                    CreateEntryPointMenuItemsAtMenuLocation( NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_ConfigureUUT, allToplevelMenuNames, defaultLocationConfigEntryPointMenuItem );
                }
            }
        }

        /// <summary>
        /// An empty unique prefix makes the key prefix just cDynamicMenuItemPrefix, so every
        /// dynamic item in the manager is removed.
        /// </summary>
        void DeleteAllDynamicMenuItems(  )
        {
            DeleteDynamicMenuItems( "" );
        }

        /// <summary>
        /// This removes every tool in the manager whose key starts, by a case-sensitive ordinal
        /// match, with cDynamicMenuItemPrefix followed by uniquePrefix. Tools are collected first
        /// and removed after the scan, with Tag cleared on each as in the entry-point deletes.
        /// </summary>
        void DeleteDynamicMenuItems( string uniquePrefix )
        {
            using( new DisablePaintWhileUpdating() ) // Disable repaint while the menus update(flash)
            {
                string keyPrefix = cDynamicMenuItemPrefix + uniquePrefix;
                System.Collections.IList toolsToDelete = new System.Collections.ArrayList();

                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in MainForm.GetMainForm().toolbarsMgr.Tools )
                {
                    if( tool.Key.StartsWith( keyPrefix, System.StringComparison.Ordinal ) )
                        toolsToDelete.Add( tool );
                }

                foreach( Infragistics.Win.UltraWinToolbars.ToolBase tool in toolsToDelete )
                {
                    tool.SharedProps.Tag = null;
                    MainForm.GetMainForm().toolbarsMgr.Tools.Remove( tool );
                }
            }
        }

    }
}
