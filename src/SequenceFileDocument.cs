/*
 * Implements the MDI document that edits one TestStand sequence file. It shows a sequence list, a
 * steps view and a variables view as panes of an UltraDockManager, all bound to one hidden
 * AxSequenceFileViewMgr that holds the file, the current sequence, the selections and the undo
 * stack. The constructor must run in a fixed order: designer controls, code-built containers, the
 * steps-pane toolbar and docking, then, for a real file, the file holder, step edit manager and
 * variables view, with mInitializationComplete set last so earlier file-change events are ignored.
 * Selection changes from the step edit manager rebuild the variables tree, saving and restoring
 * expansion per sequence name in mExpandedStates. Edit events and Save As update navigation
 * history, call graph documents and sweep panes in other MDI children before this document
 * refreshes its views, and closing runs OkToClose and then CleanupForClosing, with
 * mClosingSequenceFile keeping OnClosing and Close from re-entering each other.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support;
using SeqEdit.SequenceCallGraph;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet;
using NationalInstruments.TestStand.TSUtils;

using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;

namespace SeqEdit
{
    /// <summary>
    /// The GUI for editing a SequenceFile object. Contains commands for creating and maintaining Sequences and Steps.
    /// </summary>
    public class SequenceFileDocument : DocumentBase
    {
        // SequenceFileDocuments are not reused.  They are created when the file is opened or created and freed
        //  when the SequenceFile is closed.

        private NationalInstruments.TestStand.Interop.UI.Command mSelectedCommand; //the currently selected execution entry point
        /// <summary>
        /// Created only when the constructor gets a file. It supplies the EditContext that becomes
        /// the variables view root, raises SelectionChanged, and is returned as
        /// StepSelectionManager. Dispose sets it to null.
        /// </summary>
        private SequenceFileStepSettingsEditManager mStepEditManager;
        /// <summary>
        /// The view manager that every pane is connected to. It holds the SequenceFile, the current
        /// Sequence, SelectedSequences, SelectedSteps and the UndoStack. Dispose sets it to null,
        /// which is why SequenceFile and UndoStack test it before use.
        /// </summary>
        public NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr mSeqFileMgr;
        /// <summary>
        /// Built only for file-backed documents. OnActivated, EndEditEvent, GotoLocation and
        /// OnSelectionChanged use it without a null check, so they assume a file was loaded.
        /// </summary>
        public SequenceFileDocument.SeqFileVariablesView VariablesViewControl;
        /// <summary>
        /// Set to true by the constructor and again on every selection change in
        /// OnSelectionChanged.
        /// </summary>
        public bool mInsertAbove;

        /// <summary>
        /// Shared by every instance. SaveDockLayoutAsCurrent replaces it with a fresh stream, and
        /// LoadDockLayoutFromCurrent rewinds and reads it. While it is null, loading a layout does
        /// nothing. CreateInitialDockLayout fills it first from a throwaway document.
        /// </summary>
        public static System.IO.MemoryStream CurrentDockLayout = null; // serialization of the dock layout used for new documents

        /// <summary>
        /// Created in InitializeComponent with this form as its HostControl. The DockManager
        /// override exposes it to the base class.
        /// </summary>
        public UltraDockManager mDockMgr;
        #region UnpinnedTabAreas
    	/// <summary>
    	/// The four tab areas are owned by mDockMgr and docked to the four edges of the form, each
    	/// sized to zero width or height until panes are unpinned onto it.
    	/// </summary>
    	private UnpinnedTabArea _SeqFileDocUnpinnedTabAreaLeft;
    	private UnpinnedTabArea _SeqFileDocUnpinnedTabAreaRight;
    	private UnpinnedTabArea _SeqFileDocUnpinnedTabAreaTop;
    	private UnpinnedTabArea _SeqFileDocUnpinnedTabAreaBottom;
	    #endregion

        /// <summary>
        /// Owned by mDockMgr, like the tab areas, and added to the form's controls in
        /// InitializeComponent.
        /// </summary>
        private AutoHideControl _SeqFileDocAutoHideControl;

	    /// <summary>
	    /// Container that mDockMgr and the toolbars manager are created in. Dispose(true) disposes
	    /// it.
	    /// </summary>
	    private System.ComponentModel.IContainer components;

        /// <summary>
        /// Built from the view manager in the constructor and returned by the FileHolder property.
        /// It is used for save prompts, PrepareToEdit, CanEdit, change counting and MarkAsModified.
        /// </summary>
        private SeqFileHolder mFileHolder;
        /// <summary>
        /// Holds SequenceExpandedState objects keyed by sequence name, at most one per name,
        /// because SaveExpandedState replaces a matching entry instead of adding a second one.
        /// </summary>
        private ArrayList mExpandedStates;
        /// <summary>
        /// Hidden panel that hosts mSeqFileMgr, so the view manager control lives inside the form
        /// without being shown.
        /// </summary>
        private System.Windows.Forms.Panel mSFMgr_workaround_for_activation_bugs_with_AX_Controls;

        // Each content control is hosted in a user control that is docked as a pane.

        public System.Windows.Forms.UserControl mSequencesListContainer;
        /// <summary>
        /// The sequence list control. It is created in code, docked Fill inside
        /// mSequencesListContainer, and connected to mSeqFileMgr in the constructor.
        /// </summary>
        private SequenceList mSequencesList;
        /// <summary>
        /// Pane container for the steps view. It also hosts the document toolbar dock area, so the
        /// toolbar appears only at the top of the steps pane.
        /// </summary>
        public System.Windows.Forms.UserControl mStepsListContainer;
        /// <summary>
        /// The steps view control. It is connected to mSeqFileMgr, and its CtlCursor gives the list
        /// row used for inserting steps and finding the current step.
        /// </summary>
        private SequenceView mStepsList;
        /// <summary>
        /// Pane container for the variables view. VariablesViewControl is added to it only when a
        /// file is loaded.
        /// </summary>
        public System.Windows.Forms.UserControl mVariablesContainer;

        /// <summary>
        /// Set as the very last statement of the constructor, so the SequenceFileChanged raised
        /// while the constructor assigns the file is ignored by mSeqFileMgr_SequenceFileChanged.
        /// </summary>
        private bool mInitializationComplete; //until this is true, sequence file change notifications are ignored

        /// <summary>
        /// Written on every mouse-down in the steps view and read by the double-click handler. The
        /// double-click event itself carries no coordinates.
        /// </summary>
        private Point mLastStepListClickLocation;
        /// <summary>
        /// Non-null from a successful StartAnalysis until the EndAnalysis event. The handler then
        /// unsubscribes and clears it.
        /// </summary>
        private AnalyzerUI.AnalyzerUIManager mAnalyzerUIManager;
        /// <summary>
        /// Builds the steps-pane toolbar items and calls back into this class through four
        /// delegates: tool info, commands for a key, updating a tool from commands, and tool
        /// clicks.
        /// </summary>
        private DocumentToolbarUpdater mStepsToolbarUpdater;
        /// <summary>
        /// Toolbars manager for the steps pane. It is created in InitializeComponent and told to
        /// dock within mStepsListContainer.
        /// </summary>
        private UltraToolbarsManager mSequenceFileDocumentToolbarsManager;
        /// <summary>
        /// Top dock area of the toolbars manager. It is added to the steps container rather than to
        /// the form.
        /// </summary>
        private UltraToolbarsDockArea mToolbarDockAreaTop;
        /// <summary>
        /// True only while SetInitialExecutionEntryPointSelection changes the list tool's
        /// selection. OnToolbarItemClick then updates the run tool without saving the choice or
        /// running it.
        /// </summary>
        private bool mSettingInitialExecutionEntryPointSelection;
        /// <summary>
        /// Guard shared by OnClosing and CleanupForClosing. It is set before Close is called from
        /// cleanup, so OnClosing does not ask the application manager to close the file a second
        /// time.
        /// </summary>
        private bool mClosingSequenceFile;

        /// <summary>
        /// Gets the icon file to be used with this document.
        /// </summary>
        private static Icon DocumentIcon
        {
            // Loads the icon on first use and caches it in a static field, so every document
            // reuses one Icon instance.
            get
            {
                if (sSeqFileDocIcon == null)
                {
                    sSeqFileDocIcon = MainForm.GetIconFromTSIconFile("ni_seqfile.ico");
                }

                return sSeqFileDocIcon;
            }
        }

        /// <summary>
        /// Null until DocumentIcon is first read.
        /// </summary>
        private static Icon sSeqFileDocIcon;

        /// <summary>
        /// Lets the base class reach this document's dock manager.
        /// </summary>
        public override Infragistics.Win.UltraWinDock.UltraDockManager DockManager
        {
            get
            {
                return this.mDockMgr;
            }
        }

        /// <summary>
        /// Gets the sequence view control for this document
        /// </summary>
        public SequenceView StepsList
        {
            get
            {
                return mStepsList;
            }
        }

        /// <summary>
        /// Creates the three pane containers and the two TestStand list controls in code. It must
        /// run after InitializeComponent, because it uses mToolbarDockAreaTop and the toolbars
        /// manager created there. The BeginInit/EndInit pair brackets the property setup of the two
        /// controls.
        /// </summary>
        private void InitializeDynamicallyCreatedComponents()
        {
            mSequencesList = new SequenceList();

            // Each pane container is a DockingPaneUserControlParent, so the dock manager docks the
            // container and the content control fills it.
            mSequencesListContainer = new DocumentBase.DockingPaneUserControlParent();

            mStepsList = new SequenceView();

            mStepsListContainer = new DocumentBase.DockingPaneUserControlParent();

            mVariablesContainer = new DocumentBase.DockingPaneUserControlParent();
            
            ((System.ComponentModel.ISupportInitialize)(this.mSequencesList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStepsList)).BeginInit();

            // 
            // mSequencesList
            // 
            this.mSequencesList.Name = "mSequencesList";
            // Fill docking makes the list follow the container's size as the pane is resized.
            this.mSequencesList.Dock = DockStyle.Fill;
            // The sequence list asks for its context menu through this event, and the handler
            // shows the menu manager's sequence list menu.
            this.mSequencesList.CreateContextMenu += new NationalInstruments.TestStand.Interop.UI.Ax._ListBoxEvents_CreateContextMenuEventHandler(this.mSequencesList_CreateContextMenu);
            // Double-clicking a sequence runs the Sequence Properties command, if it is enabled.
            this.mSequencesList.DblClick += new System.EventHandler(this.mSequencesList_DblClick);
            // Column resizes are written to the shared layout settings and pushed to other
            // documents.
            this.mSequencesList.ColumnsResized += new System.EventHandler(this.mSequencesList_ColumnsResized);


            //
            // the sequence list docking container
            //
            this.mSequencesListContainer.Name = "mSequencesListContainer";
            // The list becomes the only content control of its pane container.
            this.mSequencesListContainer.Controls.Add(this.mSequencesList);


            // 
            // mStepsList
            // 
            this.mStepsList.Dock = System.Windows.Forms.DockStyle.Fill;
            // The name is set before the control is added to its container, like the other
            // controls here.
            this.mStepsList.Name = "mStepsList";
            // The steps view asks for its context menu through this event, and the handler shows
            // the step view context menu at the reported point.
            this.mStepsList.CreateContextMenu += new NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_CreateContextMenuEventHandler(this.mStepsList_CreateContextMenu);
            // The double-click handler opens sequence call targets or edits module code. The
            // constructor turns off the view manager's own double-click editing, so this handler
            // is the one that acts.
            this.mStepsList.DblClick += new System.EventHandler(this.mStepsList_DblClick);
            // Records where the mouse went down, because the double-click handler works out the
            // clicked step from that stored point.
            this.mStepsList.MouseDownEvent += new NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_MouseDownEventHandler(this.mStepsList_MouseDown);

            // the steps list docking container
            this.mStepsListContainer.Name = "mStepsListContainer";
            // The steps view is added before the toolbar dock area.
            this.mStepsListContainer.Controls.Add( this.mStepsList );
            // The toolbar dock area lives inside the steps container, so the toolbar moves and
            // hides with the steps pane.
            this.mStepsListContainer.Controls.Add(this.mToolbarDockAreaTop);
            // Tells the toolbars manager that its toolbars dock inside the steps container rather
            // than the form.
            this.mSequenceFileDocumentToolbarsManager.DockWithinContainer = this.mStepsListContainer;

            // the variables container
            this.mVariablesContainer.Name = "mVariablesContainer";


			// The containers must be children of the form before the constructor passes them to
			// mDockMgr.DockControls.
			this.Controls.Add(this.mSequencesListContainer);
            this.Controls.Add(this.mStepsListContainer);
			this.Controls.Add(this.mVariablesContainer);

            ((System.ComponentModel.ISupportInitialize)(this.mSequencesList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStepsList)).EndInit();

            // Set after EndInit, once the control has finished initialising.
            mSequencesList.ShowHeaders = true;
            
        }

        /// <summary>
        /// Looks up the Sequence Properties command by its key and executes the first command only
        /// if one exists and is enabled; otherwise the double-click does nothing.
        /// </summary>
        private void mSequencesList_DblClick(object sender, System.EventArgs e)
        {
            // Show the properties of the sequence
            NationalInstruments.TestStand.Interop.UI.Commands commands = MainForm.GetMainForm().mMenuManager.GetCommandsFromKey("CommandKind_Edit_SequenceProperties");
            // Count is checked first, so an empty command collection is never indexed.
            if ((commands.Count > 0) && (commands[0].Enabled))
            {
                // Runs the command through TestStand's command object, which shows the properties
                // of the selected sequence.
                commands[0].Execute(true);
            }
        }

        /// <summary>
        /// Name of the sequence shown before the latest SequenceChanged event. An empty string
        /// means no sequence, so the first change after load, or after the sequence became null,
        /// adds no history entry.
        /// </summary>
        private string mPrevSelectedSequence = "";

        /// <summary>
        /// Call graph documents opened from this document, in creation order. Their captions carry
        /// a ":n" suffix based on position when there is more than one, and the FormClosed handler
        /// removes them.
        /// </summary>
        private List<SeqEdit.SequenceCallGraph.SequenceCallGraphDocument> mSequenceCallGraphList = new List<SeqEdit.SequenceCallGraph.SequenceCallGraphDocument>();

        /// <summary>
        /// Set by BeginEditEvent when one sequence is about to be renamed, and read by EndEditEvent
        /// as the original name passed to OnSequenceRenamed.
        /// </summary>
        private string mSequenceBeingRenamed = "";

        /// <summary>
        /// Creates a document for a SequenceFile.
        /// </summary>
        /// <param name="seqFile">The SequenceFile for this document, or null if an editor will be created with no file.  In this case, the dock layout must be loaded later.</param>
        public SequenceFileDocument(NationalInstruments.TestStand.Interop.API.SequenceFile seqFile)
        {
            // False only on the CreateInitialDockLayout path. There, only the controls and dock
            // layout are built, and no file holder, step edit manager or variables view exists.
            bool loadingFileEditor = (seqFile != null);

            // InitializeComponent must run first, because the next two calls use the toolbars
            // manager, dock area and view manager it creates.
            InitializeComponent();
                       
            InitializeDynamicallyCreatedComponents();
            // Adds the steps-pane toolbar items. UpdateCaption and
            // SetInitialExecutionEntryPointSelection later in the constructor depend on these
            // tools existing.
            InitializeStepsToolbar();

            SetSizeToDefault();

            if (loadingFileEditor)
            {
                // The containers are then placed at -10000,-10000 with a 1000x1000 size before
                // docking.
                this.Icon = DocumentIcon;
                this.mSequencesListContainer.Location = new Point(-10000, -10000);
                this.mSequencesListContainer.Size = new Size(1000, 1000);
                this.mStepsListContainer.Location = new Point(-10000, -10000);
                this.mStepsListContainer.Size = new Size(1000, 1000);
                this.mVariablesContainer.Location = new Point(-10000, -10000);
                this.mVariablesContainer.Size = new Size(1000, 1000);
                // The view manager is set to show all step groups of a sequence in one list. The
                // steps view is connected with DoubleClickEditsStepProperties off, so
                // mStepsList_DblClick alone handles double clicks, and the sequence list is
                // connected as well.
                this.mSeqFileMgr.ReplaceSequenceFileOnClose = false;
                this.mSeqFileMgr.StepGroupMode = NationalInstruments.TestStand.Interop.UI.StepGroupModes.StepGroupMode_AllGroupsInSequence;
                this.mSeqFileMgr.ConnectSequenceView(this.mStepsList).DoubleClickEditsStepProperties = false;
                this.mSeqFileMgr.ConnectSequenceList(this.mSequencesList);
                // Loads the steps view's localised strings from the SEQEDIT_UI_CONTROLS resource
                // category.
                this.mStepsList.Localize("SEQEDIT_UI_CONTROLS");
            }

            // The shared dock settings are applied first, so the per-document overrides below
            // replace them: no floating panes, no double-click action and no close button.
            MainForm.SetStandardDockManagerSettings(mDockMgr);
            // Base-class dock manager event handlers are attached for this document.
            AddStandardDocumentBaseDockManagerEventHandlers();      

            mDockMgr.DefaultPaneSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            mDockMgr.DefaultPaneSettings.DoubleClickAction = PaneDoubleClickAction.None;
            mDockMgr.ShowCloseButton = false;

            // The steps pane is docked on the left, the variables and sequences panes share a tab group on the right
            DockAreaPane leftDockArea = mDockMgr.DockControls(new Control[] { mStepsListContainer }, DockedLocation.DockedLeft, ChildPaneStyle.HorizontalSplit);
            // Pane keys are set to the container names. The Panes order follows the control array
            // passed to DockControls, so on the right Panes[0] is the variables pane and Panes[1]
            // is the sequences pane.
            leftDockArea.Panes[0].Key = mStepsListContainer.Name;
            // Tabs of the left group sit at the bottom.
            leftDockArea.GroupSettings.TabLocation = Infragistics.Win.UltraWinDock.Location.Bottom;
            DockAreaPane rightDockArea = mDockMgr.DockControls(new Control[] { mVariablesContainer, mSequencesListContainer }, DockedLocation.DockedRight, ChildPaneStyle.TabGroup);
            rightDockArea.Panes[0].Key = mVariablesContainer.Name;
            rightDockArea.Panes[1].Key = mSequencesListContainer.Name;
            // The right-hand tab group also shows its tabs at the bottom.
            rightDockArea.GroupSettings.TabLocation = Infragistics.Win.UltraWinDock.Location.Bottom;
            // Sets the starting width of the left dock area, and so of the steps pane, to 400
            // pixels.
            leftDockArea.Size = new Size(400, 1);

            // set up dockable pane properties
            mDockMgr.PaneFromControl(mSequencesListContainer).FlyoutSize = new System.Drawing.Size(175, 400);
            mDockMgr.PaneFromControl(mStepsListContainer).FlyoutSize = new System.Drawing.Size(400, 400);
            mDockMgr.PaneFromControl(mVariablesContainer).FlyoutSize = new System.Drawing.Size(400, 400);

            // Subscribed after docking, so the initial DockControls calls are not seen. The
            // handler reports steps pane close and reopen to the step edit manager.
            mDockMgr.PropertyChanged += new Infragistics.Win.PropertyChangedEventHandler(this.mDockMgr_PropertyChanged);


            if (loadingFileEditor)
            {
                // Any SequenceFileChanged event raised by this assignment is ignored by its
                // handler, because mInitializationComplete is still false.
                mSeqFileMgr.SequenceFile = seqFile;
                // The file holder must exist before the variables view, which receives it through
                // FileHolder.
                mFileHolder = new SeqFileHolder(mSeqFileMgr, MainForm.GetMainForm(), this, null);

                // Created before the variables view, whose root is this manager's EditContext.
                mStepEditManager = new SequenceFileStepSettingsEditManager(MainForm.GetMainForm(), this);

                // Four columns in display order 0 to 3 (name, value, type, comment) with starting
                // widths 230, 150, 155 and 90 pixels and localised captions.
                VariablesViewColumn[] columns = new NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn[]
                {
                    new NameColumn(MainForm.GetTSEngine(), MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"), 230, true, 0),
                    new ValueColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "VALUE_COLUMN"), 150, true, 1),
                    new TypeColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_COLUMN"), 155, true, 2),
                    new CommentColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "COMMENT_COLUMN"), 90, true, 3)
                };

                // The variables tree starts rooted at the step edit manager's current edit
                // context. OnSelectionChanged replaces the root later.
                VariablesViewControl = new SeqFileVariablesView(this, columns, MainForm.GetMainForm(), mStepEditManager.EditContext.AsPropertyObject(), this.FileHolder);
                // OnSelectionChanged forwards the selected steps again on each change.
                VariablesViewControl.SelectedSteps = StepSelectionManager.SelectedSteps;
                // The view gets the underlying view manager object from GetOcx instead of the
                // ActiveX wrapper.
                VariablesViewControl.SequenceFileViewMgr = this.mSeqFileMgr.GetOcx() as NationalInstruments.TestStand.Interop.UI.SequenceFileViewMgr;
                mVariablesContainer.Controls.Add(VariablesViewControl);
                VariablesViewControl.Dock = DockStyle.Fill;

                // Must exist before the first SelectionChanged, because OnSelectionChanged calls
                // SaveExpandedState, which reads this list.
                mExpandedStates = new ArrayList();
                // Each selection change of the step edit manager rebuilds the variables tree
                // through OnSelectionChanged.
                mStepEditManager.SelectionChanged += new EventHandler(mStepEditManager_SelectionChanged);

                // Starting value of the flag, which OnSelectionChanged also sets on every
                // selection change.
                mInsertAbove = true;

                // Sets the kOpenFileForEdit bit in the file's open status. CleanupForClosing
                // clears the same bit.
                seqFile.AsPropertyObjectFile().OpenStatus |= (int)OpenFileFlags.kOpenFileForEdit;

                // Caption update also refreshes toolbar state, so mStepsToolbarUpdater must
                // already exist, which InitializeStepsToolbar ensures.
                this.UpdateCaption();

                // Selects the entry point saved in the config file, if the list tool holds an item
                // with exactly that text.
                SetInitialExecutionEntryPointSelection();

                // Called after mStepEditManager exists, because loading a saved layout notifies it
                // of the steps pane's closed state.
                this.LoadDockLayoutFromCurrent();

                // The steps container is recorded in the base class's mLastActivePaneControl
                // before the variables pane is shown and activated.
                mLastActivePaneControl = mStepsListContainer;
                ShowVariablesPane();

                // Paired with OnFileHolderDocClosed in CleanupForClosing.
                MainForm.GetMainForm().TypePalettes.OnFileHolderDocOpened(FileHolder);
            }

            // From here on, SequenceFileChanged events refresh the document.
            mInitializationComplete = true;
        }

        #region Steps pane toolbar initialization

        /// <summary>
        /// Wires the four callbacks, then describes one tool category, one popup menu and one
        /// toolbar, and adds them inside BeginUpdate/EndUpdate so the toolbars manager applies them
        /// as one batch.
        /// </summary>
        private void InitializeStepsToolbar()
        {
            // The updater works on this document's own toolbars manager, not the main window's.
            mStepsToolbarUpdater = new DocumentToolbarUpdater(mSequenceFileDocumentToolbarsManager);
            mStepsToolbarUpdater.GetToolItemInfo = new DocumentToolbarUpdater.GetToolItemInfoCallback(this.GetToolItemInfo);
            mStepsToolbarUpdater.GetCommandsFromKey = new DocumentToolbarUpdater.GetCommandsFromKeyCallback(this.GetCommandsFromKey);
            mStepsToolbarUpdater.UpdateToolItemCommands = new DocumentToolbarUpdater.UpdateToolItemCommandsCallback(this.UpdateCommandToolItem);
            mStepsToolbarUpdater.ToolClick = new DocumentToolbarUpdater.ToolClickCallback(this.OnToolbarItemClick);

            // menuCategoryInfoList, menuCategoryInfoList2 and menuCategories all refer to the same
            // list object.
            List<MenuManager.TSMenuCategoryInfo> menuCategoryInfoList = new List<MenuManager.TSMenuCategoryInfo>();
            List<MenuManager.TSMenuCategoryInfo> menuCategoryInfoList2 = menuCategoryInfoList;

            // The key of the single tool category, which is also the key of the toolbar defined
            // below.
            string toolbarKey = "SEQUENCE_FILE_TOOLBAR";

            // The six tools the toolbar can use: the analyzer button, the run popup, the entry
            // point list, and resume, break and terminate buttons.
            List<MenuManager.TSMenuItemInfo> toolItemInfoList = new List<MenuManager.TSMenuItemInfo>
            {
                new MenuManager.TSMenuItemInfo("ANALYZER_START_ANALYSIS", typeof(ButtonTool), Shortcut.None, null, @"NI_Analyzer\StartAnalysis.ico", null, true),
                new MenuManager.TSMenuItemInfo("RUN_SEQUENCE", typeof(PopupMenuTool), Shortcut.None, null, @"NI_UIControls\dbg_run_entrypt.ico", null, true),
                new MenuManager.TSMenuItemInfo("EXECUTION_ENTRY_POINT_LIST", typeof(ListTool), Shortcut.None, null, null, null, true),
                new MenuManager.TSMenuItemInfo("CommandKind_ResumeAll", typeof(ButtonTool), Shortcut.None, null, null, null, true),
                new MenuManager.TSMenuItemInfo("CommandKind_BreakAll", typeof(ButtonTool), Shortcut.None, null, null, null, true),
                new MenuManager.TSMenuItemInfo("CommandKind_TerminateAll", typeof(ButtonTool), Shortcut.None, null, null, null, true),
            };

            // Adds the single category holding all six tools.
            menuCategoryInfoList2.Add(new MenuManager.TSMenuCategoryInfo(toolbarKey, toolItemInfoList));

            List<MenuManager.TSMenuCategoryInfo> menuCategories = menuCategoryInfoList;

            // The RUN_SEQUENCE popup's drop-down holds the entry point list tool. Picking from
            // that list both changes the run button and runs the chosen entry.
            List<MenuManager.TSPopupMenuInfo> popupMenus = new List<MenuManager.TSPopupMenuInfo>()
            {
                new MenuManager.TSPopupMenuInfo("RUN_SEQUENCE", new List<MenuManager.TSPopupMenuItemInstanceInfo> { new MenuManager.TSPopupMenuItemInstanceInfo("EXECUTION_ENTRY_POINT_LIST", false) }),
            };

            // Toolbar order: run popup, analyzer, then resume all, break all and terminate all.
            List<MenuManager.TSToolbarInfo> toolbars = new List<MenuManager.TSToolbarInfo>()
            {
                new MenuManager.TSToolbarInfo("SEQUENCE_FILE_TOOLBAR", new List<MenuManager.TSToolbarItemInstanceInfo>
                    {
                        new MenuManager.TSToolbarItemInstanceInfo("RUN_SEQUENCE", false),
                        new MenuManager.TSToolbarItemInstanceInfo("ANALYZER_START_ANALYSIS", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_ResumeAll", true),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_BreakAll", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_TerminateAll", false),
                    }, null),
            };

            // Batches the item additions and property changes below until EndUpdate.
            mSequenceFileDocumentToolbarsManager.BeginUpdate();

            // Adds the category, popup and toolbar built above to the toolbars manager.
            this.mStepsToolbarUpdater.AddToolbarItems(menuCategories, popupMenus, toolbars);

            (mSequenceFileDocumentToolbarsManager.Tools["RUN_SEQUENCE"] as PopupMenuTool).DropDownArrowStyle = DropDownArrowStyle.Segmented;

            // Visibility follows the menu manager's ShowDocumentToolbars setting. RefreshViews
            // applies it again whenever menus are refreshed.
            this.mSequenceFileDocumentToolbarsManager.Visible = MainForm.GetMainForm().mMenuManager.ShowDocumentToolbars;

            // Ends the batch started by BeginUpdate.
            this.mSequenceFileDocumentToolbarsManager.EndUpdate();
        }

        /// <summary>
        /// Provides custom captions for tool items added to the toolbar. For example, the caption for the "Analyze" toolitem is
        /// different depending on whether or not analysis is currently taking place.
        /// </summary>
        private void GetToolItemInfo(ToolBase currTool, MainForm.NonCommandToolItemInfo info)
        {
            // Only the analyzer tool gets a caption and enabled state here; every other key leaves
            // info untouched.
            if (currTool.Key == "ANALYZER_START_ANALYSIS")
            {
                // Caption and enabled state come from the analyzer support object, so they follow
                // whether an analysis is running.
                info.Caption = MainForm.GetMainForm().AnalyzerSupport.CaptionForStartAnalysisTool;
                info.Enabled = MainForm.GetMainForm().AnalyzerSupport.StartAnalysisEnabled;
            }
        }

        /// <summary>
        /// Returns the commands that back a toolbar key. The entry point list key returns the entry
        /// point commands with the run-current-sequence command appended. A key matching a
        /// CommandKinds name returns that kind's commands. Any other key, or the list key with no
        /// file loaded, returns null.
        /// </summary>
        private NationalInstruments.TestStand.Interop.UI.Commands GetCommandsFromKey(string key)
        {
            Commands commands = null;

            // The list key needs a loaded file; with none, control falls through to the enum
            // check.
            if (key == "EXECUTION_ENTRY_POINT_LIST" && mSeqFileMgr.SequenceFile != null)
            {
                // Gets the commands that set each execution entry point of this document's file.
                commands = GetExecutionEntryPointCommands(CommandKinds.CommandKind_ExecutionEntryPoints_Set);
                // Append the command that runs the current sequence at the end.
                Commands runCurrentSequenceCommand = GetExecutionEntryPointCommands(CommandKinds.CommandKind_RunCurrentSequence);
                commands.Insert(runCurrentSequenceCommand[0], -1); // Append at the end
            }
            else if (Enum.IsDefined(typeof(CommandKinds), key))
            {
                // Parses the key into CommandKinds, for example "CommandKind_BreakAll" into
                // CommandKinds.CommandKind_BreakAll.
                CommandKinds commandKind = (CommandKinds)Enum.Parse(typeof(CommandKinds), key);

                // Builds the command collection for the parsed kind.
                commands = GetExecutionEntryPointCommands(commandKind);
            }

            // Null when no branch matched.
            return commands;
        }

        /// <summary>
        /// Builds a new Commands collection holding whatever commands of the given kind the
        /// application manager creates for this document's view manager. It is used for every kind
        /// the toolbar requests, not only entry points.
        /// </summary>
        private Commands GetExecutionEntryPointCommands(CommandKinds commandKind)
        {
            int numCommandsAdded;

            // Each call gets a new, empty collection from the application manager.
            Commands commands = MainForm.GetMainForm().ApplicationManager.NewCommands();
            // -1 as the position appends the inserted commands to the end of the new collection.
            commands.InsertKind(commandKind, this.mSeqFileMgr, -1, "", "", out numCommandsAdded);

            return commands;
        }

        /// <summary>
        /// Updates a toolbar item with commands. For buttons and popup menu tools we append the commands to the tool. For list tools we build a list of
        /// list tool items with the commands and make that the list of the tool.
        /// </summary>
        private void UpdateCommandToolItem(ToolBase tool, NationalInstruments.TestStand.Interop.UI.Commands commandCollection)
        {
            // The entry point list is rebuilt from scratch on every update. The previous selection
            // is kept by matching the display name of mSelectedCommand.
            if (tool.Key == "EXECUTION_ENTRY_POINT_LIST")
            {
                // The list key always belongs to the ListTool created for
                // EXECUTION_ENTRY_POINT_LIST.
                ListTool executionEntryPointListTool = (ListTool)tool;

                // Defaults to the first item when nothing matches. For example, if the previous
                // choice's display name equals the third command's, the index becomes 2 and the
                // run tool is refreshed from that item after the loop.
                int selectedItemIndex = 0;
                // Null before any entry has been chosen, so no display name matches and item 0 is
                // used.
                string lastSelectedEntryPoint = mSelectedCommand?.GetDisplayName(String.Empty, false);

                // Null when there is no file or no process model file.
                string processModelFileName = GetProcessModelFilename();

                // Removes the old items before the new commands are added.
                executionEntryPointListTool.ListToolItems.Clear();

                foreach (NationalInstruments.TestStand.Interop.UI.Command cmd in commandCollection)
                {
                    // The display name without the model suffix; this is the text compared with
                    // the last selection.
                    string displayName = cmd.GetDisplayName(String.Empty, false);
                    // The list text starts as the display name; the model suffix is added next.
                    string listItemText = displayName;

                    // Append the process model file name.
                    if (cmd.Kind != CommandKinds.CommandKind_RunCurrentSequence && !String.IsNullOrEmpty(processModelFileName))
                        listItemText = listItemText + " (" + processModelFileName + ")";

                    // Items are added in command order. The appended run-current-sequence command
                    // therefore comes last, without the model suffix.
                    ListToolItem listToolItem = executionEntryPointListTool.ListToolItems.Add(String.Empty, listItemText, false);
                    // A disabled command gives a disabled list item.
                    listToolItem.Enabled = cmd.Enabled;
                    // The command travels in Value, so a click can run it and
                    // UpdateExecutionEntrypoinToolItem can copy its caption and tag.
                    listToolItem.Value = (Object)cmd;

                    // Icon chosen by the menu manager for this command.
                    listToolItem.Appearance.Image = MenuManager.GetExecutionEntryPointIconName(cmd);

                    // The comparison uses displayName, not listItemText, so an entry still matches
                    // after the process model suffix changes.
                    if (lastSelectedEntryPoint == displayName)
                        selectedItemIndex = executionEntryPointListTool.ListToolItems.Count - 1;
                }

                // Update command tool item based on last selected item
                UpdateExecutionEntrypoinToolItem(executionEntryPointListTool.ListToolItems[selectedItemIndex]);
            }
            else if (commandCollection.Count > 0)
            {
                // Only the first command of the collection drives the tool.
                Command command = commandCollection[0];
                // True only while this document's file is executing, and false when no file is
                // loaded. Every tool handled by this branch is hidden unless its file is running.
                bool enabledThisWindow = (mSeqFileMgr.SequenceFile?.IsExecuting ?? false);

                // Caption from the command's display name, with "&" passed for mnemonic handling.
                tool.SharedProps.Caption = command.GetDisplayName("&", false);
                // Enabled state follows the command.
                tool.SharedProps.Enabled = command.Enabled;
                // Shown only when the command is visible and this document's file is executing.
                tool.SharedProps.Visible = command.Visible && enabledThisWindow;
                // The command is stored in the tag, which the default case of OnToolbarItemClick
                // executes on click.
                tool.SharedProps.Tag = command;

                // The command's icon name becomes the tool's small image.
                string iconFilePath = command.IconName;
                tool.SharedProps.AppearancesSmall.Appearance.Image = iconFilePath;
                // A command with no icon name is drawn as text only.
                tool.SharedProps.DisplayStyle = (iconFilePath != null) ? ToolDisplayStyle.Default : ToolDisplayStyle.TextOnlyAlways;
            }
        }

        /// <summary>
        /// Returns only the file name part of the process model path, for example
        /// "C:\Models\Model.seq" gives "Model.seq". Returns null when no file is loaded or the file
        /// has no model sequence file.
        /// </summary>
        private string GetProcessModelFilename()
        {
            string modelDescription;
            // The null-conditional makes the result null when no sequence file is loaded.
            SequenceFile modelSequenceFile = mSeqFileMgr.SequenceFile?.GetModelSequenceFile(out modelDescription);
            if(modelSequenceFile != null)
            {
                // Only the file name is used, with the directory stripped.
                return System.IO.Path.GetFileName(modelSequenceFile.Path);
            }
            // Null when there is no model sequence file.
            return null;
        }

        /// <summary>
        /// Updates the Run Tool in the toolbar with the currently selected execution entry point.
        /// </summary>
        private void UpdateExecutionEntrypoinToolItem(ListToolItem selectExecutionEntryPoint)
        {
            // Value was set to the command when the list item was built.
            Command command = (Command)selectExecutionEntryPoint.Value;
            // The RUN_SEQUENCE popup mirrors the chosen entry, so clicking its button runs that
            // entry.
            PopupMenuTool popuptool = (PopupMenuTool)mSequenceFileDocumentToolbarsManager.Tools["RUN_SEQUENCE"];

            // Caption copied from the command's display name.
            popuptool.SharedProps.Caption = command.GetDisplayName("&", false);
            // Enabled state copied from the command.
            popuptool.SharedProps.Enabled = command.Enabled;
            // The tag holds the command that the RUN_SEQUENCE case of OnToolbarItemClick runs.
            popuptool.SharedProps.Tag = command;

            // Reuses the list item's image rather than looking up the icon again.
            popuptool.SharedProps.AppearancesSmall.Appearance.Image = selectExecutionEntryPoint.Appearance.Image;

            // Cleared first, so entry points other than the first two end with no shortcut.
            popuptool.SharedProps.CustomizedShortcut = Shortcut.None;

            // Entry points 0 and 1 borrow the resolved shortcuts of the main window's
            // RUN_FIRST_EXE_ENTRYPT and RUN_SECOND_EXE_ENTRYPT tools.
            if (command.EntryPointIndex == 0)
                popuptool.SharedProps.CustomizedShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["RUN_FIRST_EXE_ENTRYPT"].ShortcutResolved;
            else if (command.EntryPointIndex == 1)
                popuptool.SharedProps.CustomizedShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["RUN_SECOND_EXE_ENTRYPT"].ShortcutResolved;

            // Remembered for the next rebuild of the list, which selects by this command's display
            // name, and for the list-click case that executes it.
            mSelectedCommand = command;
        }

        private void OnToolbarItemClick(ToolBase tool)
        {
            // Dispatches on the tool key; unknown keys fall to the default case, which runs the
            // command stored in the tool's tag.
            switch (tool.Key)
            {
                case "ANALYZER_START_ANALYSIS":
                    // StartAnalysis may return null, in which case no end-of-analysis handler is
                    // attached. Toolbar state is refreshed either way so the analyzer caption
                    // changes.
                    mAnalyzerUIManager = MainForm.GetMainForm().AnalyzerSupport.StartAnalysis();
                    if (mAnalyzerUIManager != null)
                        mAnalyzerUIManager.EndAnalysis += new EventHandler(OnAnalyzerUIManagerEndAnalysis);
                    // Refreshes tool states, so the analyzer tool's caption and enabled state
                    // follow the new analysis state.
                    mStepsToolbarUpdater.UpdateToolbarItemsState();
                    break;
                case "RUN_SEQUENCE":
                    {
                        // The tag was set by UpdateExecutionEntrypoinToolItem to the currently
                        // chosen entry point.
                        Command command = (Command)tool.SharedProps.Tag;
                        // Runs the chosen entry point command.
                        command.Execute(true);
                    }
                    break;

                case "EXECUTION_ENTRY_POINT_LIST":
                    {
                        // The list tool raises this click when an item is picked.
                        ListTool listTool = (ListTool)tool;
                        // Updates the run popup first, which also sets mSelectedCommand to the
                        // picked command that is executed below.
                        UpdateExecutionEntrypoinToolItem(listTool.SelectedItem);

                        // Programmatic selection from SetInitialExecutionEntryPointSelection is
                        // neither saved nor run.
                        if (!mSettingInitialExecutionEntryPointSelection)
                        {
                            // Saves the full list text, including any process model suffix,
                            // because SetInitialExecutionEntryPointSelection compares against that
                            // full text.
                            MainForm.GetConfigFile().SequenceDocumentSelectedExecutionEntryPointName = listTool.SelectedItem.Text;
                            // Picking an entry from the list also runs it immediately.
                            mSelectedCommand.Execute(true);
                        }
                    }
                    break;

                default:
                    // Other tools carry their command in the tag, set by UpdateCommandToolItem. A
                    // missing or disabled command means the click does nothing.
                    Command cmd = tool.SharedProps.Tag as Command;
                    if (cmd != null && cmd.Enabled)
                    {
                        // Runs the tool's command.
                        cmd.Execute(true);
                    }
                    break;
            }

        }

        /// <summary>
        /// Called once when the analysis ends. A new delegate with the same target and method
        /// removes the earlier subscription, then the reference is dropped and toolbar state is
        /// refreshed.
        /// </summary>
        private void OnAnalyzerUIManagerEndAnalysis(object sender, EventArgs e)
        {
            mAnalyzerUIManager.EndAnalysis -= new EventHandler(OnAnalyzerUIManagerEndAnalysis);
            mAnalyzerUIManager = null;
            // Refreshes tool states so the analyzer tool reflects that the analysis ended.
            mStepsToolbarUpdater.UpdateToolbarItemsState();
        }

        /// <summary>
        /// Specify the command from the config file as the selected command in the Execution Entry Point List tool. The tool needs to have been updated
        /// first.
        /// </summary>
        private void SetInitialExecutionEntryPointSelection()
        {
            // The name comes from the editor-wide config, so every document, on construction and
            // on each activation, selects the same entry point text if its list contains it.
            string selectedExecutionEntryPoint = MainForm.GetConfigFile().SequenceDocumentSelectedExecutionEntryPointName;

            // An empty or missing saved name leaves the list selection as it is.
            if (!String.IsNullOrEmpty(selectedExecutionEntryPoint))
            {
                // The list tool must already be built, as its summary above requires.
                ListTool listTool = (ListTool)mSequenceFileDocumentToolbarsManager.Tools["EXECUTION_ENTRY_POINT_LIST"];

                // The first item whose text matches exactly is chosen; if none matches, the
                // selection is left unchanged.
                for (int index = 0; index < listTool.ListToolItems.Count; index++)
                {
                    // Exact, case-sensitive comparison against the saved text.
                    if (listTool.ListToolItems[index].Text == selectedExecutionEntryPoint)
                    {
                        // If setting the index raises the tool click, OnToolbarItemClick sees this
                        // flag and only updates the run tool, without writing the config or
                        // executing the entry.
                        mSettingInitialExecutionEntryPointSelection = true;
                        listTool.SelectedItemIndex = index;
                        mSettingInitialExecutionEntryPointSelection = false;
                        // Stops at the first match.
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Reacts only to changes of a pane's Closed property, and only for the steps pane, so the
        /// step edit manager always knows whether the steps pane is closed.
        /// </summary>
        private void mDockMgr_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
        {
            // FindPropId returns null when the change is not about the Closed property.
            Infragistics.Shared.PropChangeInfo change = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.Closed);
            if (change != null)
            {
                // Closed changes of the other panes are ignored.
                if (change.Source == this.StepsPane)
                {
                    // Passes the steps pane's new closed state to the step edit manager.
                    mStepEditManager.NotifyOfStepPaneCloseStateChange(this.StepsPane.Closed);
                }
            }
        }

        /// <summary>
        /// Looked up each time from the dock manager by the steps container.
        /// </summary>
        private DockableControlPane StepsPane
        {
            get
            {
                // PaneFromControl finds the pane that hosts the steps container.
                return mDockMgr.PaneFromControl(mStepsListContainer);
            }
        }

        /// <summary>
        /// Shows the steps pane and optionally activates it.
        /// </summary>
        private void ShowStepsPane(bool activate)
        {
            // Shows the steps pane through the main form helper, activating it only when
            // requested.
            MainForm.ShowDockablePane(this, mDockMgr, mStepsListContainer, activate);
        }

        public void ShowStepsPane()
        {
            // The public overload always activates the pane.
            ShowStepsPane(true);
        }

        public void ShowVariablesPane()
        {
            // Shows and activates the variables pane.
            MainForm.ShowDockablePane(this, mDockMgr, mVariablesContainer, true);
        }

        public void ShowSequencesPane()
        {
            // Shows and activates the sequences pane.
            MainForm.ShowDockablePane(this, mDockMgr, mSequencesListContainer, true);
        }

        /// <summary>
        /// Gets the file name of an icon used to represent a sequence.
        /// </summary>
        /// <param name="seq">The sequence for which to find an icon.</param>
        /// <returns>The icon path relative to the icon directory.</returns>
        public static string GetIconNameForSequence(NationalInstruments.TestStand.Interop.API.Sequence seq)
        {
            // GetImageIndex picks the array slot, so the array order must match that method's case
            // order.
            return mSeqIconNames[GetImageIndex(seq)];
        }

        /// <summary>
        /// Index order: normal, callback, execution entry point, configuration entry point,
        /// reserved.
        /// </summary>
        private static string[] mSeqIconNames = new string[]{ 
            @"NI_UIControls\SeqNorml.ico",
            @"NI_UIControls\SeqCalbk.ico",
            @"NI_UIControls\SeqExePt.ico",
            @"NI_UIControls\SeqCfgPt.ico",
            @"NI_UIControls\SeqReserved.ico"
        };

        /// <summary>
        /// Gets the image index for a sequence icon.
        /// </summary>
        /// <param name="sequence">The sequence for which to find the image.</param>
        /// <returns>The image index of the sequence icons.</returns>
        private static int GetImageIndex(NationalInstruments.TestStand.Interop.API.Sequence sequence)
        {
            // Maps the sequence's effective type to a slot in mSeqIconNames; any other type falls
            // back to slot 0, the normal sequence icon.
            switch (sequence.GetEffectiveType())
            {
                // Normal sequences use slot 0.
                case NationalInstruments.TestStand.Interop.API.SequenceTypes.SeqType_Normal: return 0;
                // Callbacks use slot 1.
                case NationalInstruments.TestStand.Interop.API.SequenceTypes.SeqType_Callback: return 1;
                // Execution entry points use slot 2.
                case NationalInstruments.TestStand.Interop.API.SequenceTypes.SeqType_ExeEntryPoint: return 2;
                // Configuration entry points use slot 3.
                case NationalInstruments.TestStand.Interop.API.SequenceTypes.SeqType_CfgEntryPoint: return 3;
                // Reserved sequences use slot 4.
                case NationalInstruments.TestStand.Interop.API.SequenceTypes.SeqType_Reserved: return 4;
            }
            // Fallback for any type not listed above.
            return 0;
        }

        /// <summary>
        /// Saves the dock layout of this document as the layout for new documents.
        /// </summary>
        public override void SaveDockLayoutAsCurrent()
        {
            // A new stream replaces the previous layout for every document created afterwards.
            CurrentDockLayout = new MemoryStream();
            // Writes the layout as binary into the new stream.
            mDockMgr.SaveAsBinary(CurrentDockLayout);
        }

        /// <summary>
        /// Loads the dock layout saved by SaveDockLayoutAsCurrent into this document.
        /// </summary>
        public override void LoadDockLayoutFromCurrent()
        {
            // Does nothing until a layout has been saved, which also means captions and column
            // settings are not applied here in that case.
            if (CurrentDockLayout != null)
            {
                // Rewinds the stream, because the earlier save or load left its position at the
                // end.
                CurrentDockLayout.Seek(0, SeekOrigin.Begin);
                // Reads the saved binary layout into this document's dock manager.
                LayoutManager.LoadFromBinaryFixed(mDockMgr, CurrentDockLayout);
                // Applies the lock-UI configuration to the loaded layout.
                MainForm.GetMainForm().mLayoutManager.ApplyLockUIConfigToDockManager(mDockMgr, false);
                // Pane captions are set again after loading, and the steps caption is rebuilt from
                // this document's current sequence by UpdateStepsPaneCaption.
                this.mDockMgr.PaneFromControl(mSequencesListContainer).Text = MainForm.RString("SEQEDIT_SEQFILE_DOC", "SEQUENCES_PANE");
                // The variables pane caption is set from the same resource category.
                this.mDockMgr.PaneFromControl(mVariablesContainer).Text = MainForm.RString("SEQEDIT_SEQFILE_DOC", "VARIABLES_TAB");

                // Rebuilds the steps pane caption from the current sequence.
                UpdateStepsPaneCaption();
                // Reapplies the sequence list's column visibility and widths.
                UpdateForSequenceListSettingChange();
                // The loaded layout may have the steps pane closed, so the step edit manager is
                // told its current state.
                mStepEditManager.NotifyOfStepPaneCloseStateChange(this.StepsPane.Closed);
            }
        }

        /// <summary>
        /// Column visibility and widths of the sequence list, held once in the layout manager's
        /// persisted settings and shared by every document. The defaults show both extra columns
        /// with widths 190, 115 and 105.
        /// </summary>
        [Serializable()]
        public class SequenceListLayout
        {
            /// <summary>
            /// Default for showing the comments column.
            /// </summary>
            public bool mShowSequenceComments = true;
            /// <summary>
            /// Default for showing the requirements column.
            /// </summary>
            public bool mShowSequenceRequirements = true;
            /// <summary>
            /// Default width of the sequence name column.
            /// </summary>
            public int mSequenceLabelColumnWidth = 190;
            /// <summary>
            /// Default width of the comments column.
            /// </summary>
            public int mSequenceCommentsColumnWidth = 115;
            /// <summary>
            /// Default width of the requirements column.
            /// </summary>
            public int mSequenceRequirementsColumnWidth = 105;

            /// <summary>
            /// Parameterless constructor; the field initialisers set the defaults.
            /// </summary>
            public SequenceListLayout()
            {
            }
        }

        /// <summary>
        /// The variables view of a sequence file document.
        /// </summary>
        public class SeqFileVariablesView : SeqEditVariablesView, IHelpSupport
        {
            /// <summary>
            /// The owning document, which RefreshViews calls back to rebuild the tree.
            /// </summary>
            private SequenceFileDocument mSeqFileDoc;

            /// <summary>
            /// Passes the columns, application, root object and file holder to the base view.
            /// </summary>
            public SeqFileVariablesView(SequenceFileDocument seqFileDoc, VariablesViewColumn[] columns, ITSApplication app, NationalInstruments.TestStand.Interop.API.PropertyObject root, ITSFileHolder fileHolder)
                : base(columns, app, root, fileHolder)
            {
                // Stores the owning document.
                mSeqFileDoc = seqFileDoc;
            }

            /// <summary>
            /// Always passes true for addRefactoringTools to the base, whatever the caller passed,
            /// then appends a View submenu separated from the base items.
            /// </summary>
            public override void BuildContextMenu(System.Windows.Forms.ContextMenu contextMenu, bool addRefactoringTools)
            {
                // The base menu always gets refactoring tools here.
                base.BuildContextMenu(contextMenu, true);

                // Submenu that collects the pane navigation items.
                System.Windows.Forms.MenuItem viewMenu = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW"));
                // All View items share SwitchView, which tells them apart by their text.
                EventHandler switchViewHandler = new EventHandler(SwitchView);
                System.Windows.Forms.MenuItem menuItem;
                // Uses the active MDI child, not necessarily the document that owns this view, to
                // decide which panes can be shown.
                SequenceFileDocument activeDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;

                // Item that shows the steps pane.
                menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_STEPS_PANE"), switchViewHandler);
                // Each pane item is enabled only if the main form allows that pane to be viewed.
                menuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(activeDoc.mDockMgr, activeDoc.mStepsListContainer);
                viewMenu.MenuItems.Add(menuItem);

                // Item that shows the sequences pane.
                menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_SEQUENCES_PANE"), switchViewHandler);
                menuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(activeDoc.mDockMgr, activeDoc.mSequencesListContainer);
                viewMenu.MenuItems.Add(menuItem);

                // Item that shows the variables pane.
                menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_VARIABLES_PANE"), switchViewHandler);
                menuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(activeDoc.mDockMgr, activeDoc.mVariablesContainer);
                viewMenu.MenuItems.Add(menuItem);

                // The step settings item checks the main window's dock manager, because that pane
                // belongs to the main form.
                menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_STEP_SETTINGS_PANE"), switchViewHandler);
                menuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(MainForm.GetMainForm().dockManager, MainForm.GetMainForm().StepSettingsControl);
                viewMenu.MenuItems.Add(menuItem);

                // Offer the type definition of the focused row if it has one, otherwise the types view
                if (this.GetTypeLocation(this.WndPropertyPanel.GetRowData(this.FocusCellRow) as VariablesViewData) != null)
                    menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_TYPE_DEFINITION"), switchViewHandler);
                else
                    menuItem = new System.Windows.Forms.MenuItem(MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_TYPES"), switchViewHandler);
                // Enabled only when CurrentUserHasPrivilege("*") returns true.
                menuItem.Enabled = mEngine.CurrentUserHasPrivilege("*");
                // Adds the type item to the View submenu.
                viewMenu.MenuItems.Add(menuItem);

                // The separator is added only when the base added items, so an otherwise empty
                // menu does not start with a separator.
                if (contextMenu.MenuItems.Count > 0)
                    contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));

                // The View submenu is always added last.
                contextMenu.MenuItems.Add(viewMenu);
            }

            /// <summary>
            /// Value-only refreshes go to the base view. Structural refreshes rebuild the tree
            /// through the owning document, which saves and restores expansion state.
            /// </summary>
            public override void RefreshViews(bool valueChangeOnly)
            {
                // A value-only refresh keeps the tree structure.
                if (valueChangeOnly)
                {
                    // Base refresh for value changes only.
                    base.RefreshViews(valueChangeOnly);
                    return;
                }

                // A structural change requires rebuilding the view from the current selection
                mSeqFileDoc.OnSelectionChanged();
            }

            /// <summary>
            /// Works out which item was clicked by comparing its text with the same resource
            /// strings BuildContextMenu used, so both must read the same resources. COM errors are
            /// shown to the user instead of propagating.
            /// </summary>
            protected void SwitchView(object sender, EventArgs e)
            {
                try
                {
                    // sender is the clicked menu item.
                    System.Windows.Forms.MenuItem menuItem = sender as System.Windows.Forms.MenuItem;
                    // Acts on the active MDI child, matching how the menu was built.
                    SequenceFileDocument activeDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;

                    if (menuItem.Text == MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_STEPS_PANE"))
                    {
                        // Shows and activates the steps pane.
                        activeDoc.ShowStepsPane();
                    }
                    else if (menuItem.Text == MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_SEQUENCES_PANE"))
                    {
                        // Shows and activates the sequences pane.
                        activeDoc.ShowSequencesPane();
                    }
                    else if (menuItem.Text == MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_STEP_SETTINGS_PANE"))
                    {
                        // The step settings pane belongs to the main form, so the main form shows
                        // it.
                        MainForm.GetMainForm().OnViewDockablePane(MainForm.GetMainForm().StepSettingsControl);
                    }
                    else if (menuItem.Text == MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_TYPES") || menuItem.Text == MiscUtil.RString(this.Engine, "SEQEDIT_MENUS", "VIEW_TYPE_DEFINITION"))
                    {
                        // First shows this file's types in the type palettes, then moves to the
                        // focused row's type definition if it has one.
                        MainForm.GetMainForm().TypePalettes.GotoTypesForFile(activeDoc.PropertyObjectFile.Id);
                        // The focused row's data, or null if the row has none.
                        VariablesViewData focusedData = this.WndPropertyPanel.GetRowData(this.FocusCellRow) as VariablesViewData;
                        // Null when the focused row has no type location.
                        Locations typeLocation = this.GetTypeLocation(focusedData);
                        if (typeLocation != null)
                            MainForm.GetMainForm().TypePalettes.GotoLocation(typeLocation);
                    }
                }
                catch (COMException ex)
                {
                    // Reports the COM error to the user.
                    MainForm.DisplayException(ex);
                }
            }

            /// <summary>
            /// Handler form of the smart rename; it runs only when the focused row has variables
            /// data.
            /// </summary>
            protected override void DoSmartRename(object sender, EventArgs e)
            {
                // Data of the focused row, or null.
                VariablesViewData data = this.WndPropertyPanel.GetRowData(this.FocusCellRow) as VariablesViewData;
                if (data != null)
                    SmartRenameInternal(data);
            }

            /// <summary>
            /// Runs the smart rename only for a renameable item, with a single row selected,
            /// outside the StationGlobals group.
            /// </summary>
            public void DoSmartRename()
            {
                // The data of the focused row is used.
                VariablesViewData data = this.WndPropertyPanel.GetRowData(this.FocusCellRow) as VariablesViewData;
                if (data.IsRenameable && !this.SelectedRows.MultipleRowsSelected && data.GroupName != "StationGlobals")
                    SmartRenameInternal(data);
            }

            /// <summary>
            /// Remembers the current sequence, step group and selected steps, brackets the rename
            /// dialog with BeginEdit/EndEdit, and on Cancel restores the remembered sequence and
            /// selection. All view managers are refreshed at the end in every case.
            /// </summary>
            private void SmartRenameInternal(VariablesViewData data)
            {
                // The underlying application manager object, used for the edit bracket and the
                // view managers.
                NationalInstruments.TestStand.Interop.UI.ApplicationMgr appMgr = MainForm.GetMainForm().ApplicationManager.GetOcx() as NationalInstruments.TestStand.Interop.UI.ApplicationMgr;
                // The view's root is a SequenceContext, whose file is the one being renamed in.
                NationalInstruments.TestStand.Interop.API.SequenceFile seqFile = (data.VariablesViewControl.Root.PropertyObject as SequenceContext).SequenceFile;

                // Remember the current sequence, step group and step selection so that they can be restored if the user cancels
                StepGroups stepGroup = (appMgr.GetSequenceFileViewMgr(seqFile) as NationalInstruments.TestStand.Interop.UI.SequenceFileViewMgr).StepGroup;
                // The sequence is stored as an index, so it can be fetched again from the file
                // after the dialog.
                int sequenceIndex = seqFile.GetSequenceIndex((appMgr.GetSequenceFileViewMgr(seqFile) as NationalInstruments.TestStand.Interop.UI.SequenceFileViewMgr).Sequence.Name);
                // The live selection collection, which is cleared and refilled on cancel.
                NationalInstruments.TestStand.Interop.UI.Support.SelectedSteps selectedSteps = (appMgr.GetSequenceFileViewMgr(seqFile) as NationalInstruments.TestStand.Interop.UI.SequenceFileViewMgr).SelectedSteps;
                // Step indices grouped by step group. For example, selected Main steps 2 and 5 and
                // Setup step 0 give {Main: [2, 5], Setup: [0]}.
                Dictionary<StepGroups, List<int>> selectedStepIndices = new Dictionary<StepGroups, List<int>>();

                foreach (NationalInstruments.TestStand.Interop.API.Step selectedStep in selectedSteps)
                {
                    List<int> indices;
                    // Appends to the existing list for the group, or creates it.
                    if (selectedStepIndices.TryGetValue(selectedStep.StepGroup, out indices))
                    {
                        indices.Add(selectedStep.StepIndex);
                    }
                    else
                    {
                        indices = new List<int>();
                        indices.Add(selectedStep.StepIndex);
                        selectedStepIndices.Add(selectedStep.StepGroup, indices);
                    }
                }

                // The edit covers the whole file, passed as the only object.
                NationalInstruments.TestStand.Interop.API.PropertyObject[] objectsToEdit = new NationalInstruments.TestStand.Interop.API.PropertyObject[1];
                objectsToEdit[0] = seqFile.AsPropertyObject();
                // Stays None when BeginEdit cancels, so no restore happens below.
                DialogResult result = DialogResult.None;

                // BeginEdit returns true to cancel. EndEdit is always called with that same flag,
                // so every BeginEdit has a matching EndEdit.
                bool cancelEdit = appMgr.BeginEdit(seqFile.AsPropertyObjectFile(), EditKinds.kEditKindSmartRename, objectsToEdit);
                if (!cancelEdit)
                {
                    using (SmartRenameDialog dialog = new SmartRenameDialog(data.PropertyObject, this.Engine, seqFile, appMgr, this.GetSequenceContext(data.PropertyObject)))
                    {
                        // The dialog is disposed when the using block ends.
                        result = dialog.ShowDialog();
                    }
                }
                // Always pairs the earlier BeginEdit, passing whether it was cancelled.
                appMgr.EndEdit(seqFile.AsPropertyObjectFile(), EditKinds.kEditKindSmartRename, objectsToEdit, cancelEdit);

                // Only a Cancel from the dialog restores the earlier view.
                if (result == DialogResult.Cancel)
                {
                    NationalInstruments.TestStand.Interop.API.Sequence sequence = null;
                    // A negative index means the sequence name was not found, and nothing is
                    // restored.
                    if (sequenceIndex >= 0)
                        sequence = seqFile.GetSequence(sequenceIndex);

                    if (sequence != null)
                    {
                        (appMgr.GetSequenceFileViewMgr(seqFile) as NationalInstruments.TestStand.Interop.UI.SequenceFileViewMgr).SetSequenceAndGroup(sequence, stepGroup);
                        // Clears the selection, then re-adds each remembered step by group and
                        // index.
                        selectedSteps.Clear();
                        foreach (KeyValuePair<StepGroups, List<int>> groupIndices in selectedStepIndices)
                        {
                            foreach (int stepIndex in groupIndices.Value)
                                selectedSteps.AddStep(sequence.GetStep(stepIndex, groupIndices.Key));
                        }
                    }
                }

                // Every view manager is refreshed, whether the rename went ahead or not.
                appMgr.RefreshAllViewMgrs();
                // Repaints this view.
                this.Refresh();
            }

            public string HelpFilePath
            {
                get
                {
                    // No separate help file path is given.
                    return string.Empty;
                }
            }

            public int HelpID
            {
                get
                {
                    // Fixed help topic id reported through IHelpSupport.
                    return 9413;
                }
            }
        }

        /// <summary>
        /// Respond to the user manually dragging the columns around in the sequencelist.  We want to persist this behavior and so we note the new width.
        /// </summary>
        private void mSequencesList_ColumnsResized(object sender, System.EventArgs e)
        {
            // Saves the current widths only while columns are not auto-sized, using the first
            // sequence list connection. It writes them into the shared layout and, when tabbed MDI
            // is on, reapplies the layout in every open sequence file document, this one included.
            NationalInstruments.TestStand.Interop.UI.Support.SequenceListConnection connection = mSeqFileMgr.Connections.SequenceList[0];
            // The shared layout object that every document reads.
            SequenceListLayout layout = MainForm.GetMainForm().mLayoutManager.mPersistedSettings.mSequenceListLayout;
            // With auto-sizing on, widths are not stored.
            if (!mSequencesList.AutoSizeColumns)
            {
                // A column's index is negative when the connection does not show it; that column's
                // stored width is then left unchanged.
                int labelIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnSequenceName);
                int commentsIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnComments);
                int requirementsIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnRequirements);

                if(labelIdx >= 0)
                    layout.mSequenceLabelColumnWidth = mSequencesList.ColumnSet[labelIdx].Width;
                if (commentsIdx >= 0)
                    layout.mSequenceCommentsColumnWidth = mSequencesList.ColumnSet[commentsIdx].Width;
                if (requirementsIdx >= 0)
                    layout.mSequenceRequirementsColumnWidth = mSequencesList.ColumnSet[requirementsIdx].Width;

                //push out the changes to the other open documents
                if(MainForm.GetMainForm().mTabbedMdiManager.Enabled)
                {
                    // Every MDI child that is a sequence file document, including this one,
                    // reapplies the shared layout.
                    foreach (Form form in MainForm.GetMainForm().MdiChildren)
                    {
                        if (form is SequenceFileDocument)
                            (form as SequenceFileDocument).UpdateForSequenceListSettingChange();
                    }
                }
            }
        }

        /// <summary>
        /// Update the UI for a user setting change of the list columns.  This is an ugliness of the AxControls that the column state
        /// is shared between instances.
        /// </summary>
        public void UpdateForSequenceListSettingChange()
        {
            // Applies the shared visibility settings and turns on auto-sizing when both extra
            // columns are hidden. For example, comments off and requirements off give anyVisible
            // false and AutoSizeColumns true, and no stored widths are applied. With either column
            // shown, the stored widths are applied to the visible columns.
            NationalInstruments.TestStand.Interop.UI.Support.SequenceListConnection connection = mSeqFileMgr.Connections.SequenceList[0];
            // Reads the same shared layout object that other documents write.
            SequenceListLayout layout = MainForm.GetMainForm().mLayoutManager.mPersistedSettings.mSequenceListLayout;
            // True when at least one of the comments and requirements columns is shown.
            bool anyVisible = layout.mShowSequenceComments || layout.mShowSequenceRequirements;
            // Shows or hides the comments column.
            connection.SetColumnVisible(SeqListConnectionColumns.kSequenceColumnComments, layout.mShowSequenceComments);
            // Shows or hides the requirements column.
            connection.SetColumnVisible(SeqListConnectionColumns.kSequenceColumnRequirements, layout.mShowSequenceRequirements);

            this.mSequencesList.AutoSizeColumns = !anyVisible;  //autosize the 1st column
            if (!mSequencesList.AutoSizeColumns)
            {
                // Hidden columns give a negative index and keep their current width.
                int labelIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnSequenceName);
                int commentsIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnComments);
                int requirementsIdx = connection.GetColumnIndex(SeqListConnectionColumns.kSequenceColumnRequirements);

                if (labelIdx >= 0)
                    mSequencesList.ColumnSet[labelIdx].Width = layout.mSequenceLabelColumnWidth;
                if (commentsIdx >= 0)
                    mSequencesList.ColumnSet[commentsIdx].Width = layout.mSequenceCommentsColumnWidth;
                if (requirementsIdx >= 0)
                    mSequencesList.ColumnSet[requirementsIdx].Width = layout.mSequenceRequirementsColumnWidth;
            }

        }

        // creates the initial dock layout used for new documents
        public static void CreateInitialDockLayout()
        {
            // A document without a file builds only the default dock layout, which is saved for
            // later documents before the document is closed and disposed.
            SequenceFileDocument doc = new SequenceFileDocument(null);

            // Stores the default layout in CurrentDockLayout.
            doc.SaveDockLayoutAsCurrent();

            // Closes the throwaway document.
            doc.Close();
            // Disposes the throwaway document.
            doc.Dispose();
        }

        public override ITSFileHolder FileHolder
        {
            get
            {
                // Null for documents created without a file.
                return mFileHolder;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container and drops references to the variables view, step
            // edit manager and view manager. Properties that check mSeqFileMgr then return null.
            if (disposing)
            {
                if (components != null)
                {
                    // Disposes the container's components.
                    components.Dispose();
                }
                // Drops the variables view reference.
                VariablesViewControl = null;
                // Drops the step edit manager reference.
                this.mStepEditManager = null;
                // Drops the view manager reference.
                this.mSeqFileMgr = null;
            }
            // The base class always runs its own dispose.
            base.Dispose(disposing);
        }        

        /// <summary>
        /// Builds a history entry for the current state: which of the three panes is active, the
        /// current sequence name, and, when the entry goes into another document's history, the
        /// file id, display name and path needed to return here.
        /// </summary>
        protected override IHistoryListEntry GetNewHistoryEntryForCurrentState(bool interDocumentEntry)
        {
            // New entry for this document's file.
            SeqFileHistoryListEntry sfhle = new SeqFileHistoryListEntry();

            // With no active pane, the entry keeps its default view value.
            if(this.mDockMgr.ActivePane != null)
            {
                // The control hosted by the active pane.
                Control ctrl = this.mDockMgr.ActivePane.Control;

                // The active pane is identified by comparing its control with the three
                // containers.
                if (ctrl == mStepsListContainer)
                    sfhle.mActiveView = SeqFileHistoryListEntry.ViewType.Steps;
                else if (ctrl == mVariablesContainer)
                    sfhle.mActiveView = SeqFileHistoryListEntry.ViewType.Variables;
                else if (ctrl == mSequencesListContainer)
                    sfhle.mActiveView = SeqFileHistoryListEntry.ViewType.Sequences;
            }

            // No sequence name is recorded when no sequence is shown.
            if (mSeqFileMgr.Sequence != null)
                sfhle.mSequenceName = mSeqFileMgr.Sequence.Name;

            // Set when the entry is added to a different document's history.
            if (interDocumentEntry)
            {
                // The file id is recorded with the entry.
                sfhle.mFileId = mSeqFileMgr.SequenceFile.Id;
                // The display name of the file is recorded.
                sfhle.mFileDisplayName = mSeqFileMgr.SequenceFile.AsPropertyObjectFile().DisplayName;
                // The file path is recorded.
                sfhle.mFilePath = mSeqFileMgr.SequenceFile.Path;
            }

            // The filled entry.
            return sfhle;
        }

        /// <summary>
        /// Returns the step at the steps view's cursor row, or null when the cursor row is not a
        /// step, such as a group header that maps to step index -1.
        /// </summary>
        public NationalInstruments.TestStand.Interop.API.Step GetCurrentStep()
        {
            // Stays null when the cursor is not on a step.
            NationalInstruments.TestStand.Interop.API.Step step = null;
            int stepIndex;
            NationalInstruments.TestStand.Interop.API.StepGroups stepGroup;
            // Converts the list row into a step group and index within that group.
            if (mStepsList.ItemIndexToStep(mStepsList.CtlCursor, out stepGroup, out stepIndex))
            {
                // A negative index means the row is not a step.
                if (stepIndex >= 0)
                    step = mSeqFileMgr.Sequence.GetStep(stepIndex, stepGroup);
            }
            // Null when no step is at the cursor.
            return step;
        }

        /// <summary>
        /// Gets the step at a location in the steps list.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <returns>The step at the location, or null if there is none</returns>
        public NationalInstruments.TestStand.Interop.API.Step GetStepAtSequenceViewClickLocation(int x, int y)
        {
            // Stays null when the point hits no step.
            NationalInstruments.TestStand.Interop.API.Step step = null;
            // HitTest gives a negative index when the point is not over an item.
            int index = mStepsList.HitTest(x, y);
            int stepIndex;
            NationalInstruments.TestStand.Interop.API.StepGroups stepGroup;
            // Checks the hit index before converting it, so negative indices are never converted.
            if ((index >= 0) && mStepsList.ItemIndexToStep(index, out stepGroup, out stepIndex))
            {
                // A negative index means the row is not a step.
                if (stepIndex >= 0)
                    step = mSeqFileMgr.Sequence.GetStep(stepIndex, stepGroup);
            }
            // Null when no step is at the point.
            return step;
        }

        /// <summary>
        /// Makes the given sequence both the only selected sequence and the shown sequence. With
        /// checkIfAlreadyActive, it returns early only when the sequence is already shown and
        /// already among the selected sequences.
        /// </summary>
        public void SelectNewActiveSequence(NationalInstruments.TestStand.Interop.API.Sequence sequence, bool checkIfAlreadyActive = false)
        {
            // The early return needs both conditions; being shown but not selected still falls
            // through and resets the selection.
            if (checkIfAlreadyActive && this.mSeqFileMgr.Sequence == sequence)
            {
                foreach (NationalInstruments.TestStand.Interop.API.Sequence seqWait in this.mSeqFileMgr.SelectedSequences)
                {
                    if (seqWait == sequence)
                        return;
                }
            }

            // BeginUpdate/EndUpdate bracket the clear, add and Sequence change.
            this.mSeqFileMgr.SelectedSequences.BeginUpdate();
            this.mSeqFileMgr.SelectedSequences.Clear();
            // Adds the sequence as the only selection.
            this.mSeqFileMgr.SelectedSequences.AddSequence(sequence);
            // Shows the sequence in the steps view.
            mSeqFileMgr.Sequence = sequence;
            // Ends the update bracket.
            this.mSeqFileMgr.SelectedSequences.EndUpdate();
        }

        /// <summary>
        /// Makes the given step the only selected step. With checkIfAlreadyActive, it does nothing
        /// if the step is already among the selected steps.
        /// </summary>
        public void SelectNewActiveStep(NationalInstruments.TestStand.Interop.API.Step step, bool checkIfAlreadyActive = false)
        {
            if (checkIfAlreadyActive)
            {
                // Looks for the step among the current selection.
                foreach (NationalInstruments.TestStand.Interop.API.Step stepWait in this.mSeqFileMgr.SelectedSteps)
                {
                    if (stepWait == step)
                        return;
                }
            }

            // Select the step in the Steps List. This will unselect any other steps that
            // may have been selected.
            mSeqFileMgr.SelectedSteps.BeginUpdate();
            // Clears the selection.
            mSeqFileMgr.SelectedSteps.Clear();
            // Adds the step as the only selection.
            mSeqFileMgr.SelectedSteps.AddStep(step);
            // Ends the update bracket.
            this.mSeqFileMgr.SelectedSteps.EndUpdate();
        }

        /// <summary>
        /// true if the selected step has a SequenceCallModule.  false if no step selected or selected step doesn't have a sequencecall module.
        /// </summary>
        public bool CurrentStepHasSequenceModule
        {
            // False when no step is at the cursor or its module is not a sequence call.
            get
            {
                // Stays false unless a sequence call step is found.
                bool rc = false;
                // The step at the steps view cursor.
                NationalInstruments.TestStand.Interop.API.Step curStep = this.GetCurrentStep();

                if (curStep != null)
                {
                    // Type test on the step's module.
                    if (curStep.Module is NationalInstruments.TestStand.Interop.AdapterAPI.SequenceCallModule)
                        rc = true;
                }
                // The result of the test.
                return rc;
            }
        }

        /// <summary>
        /// Gets the file path and sequence name needed to open the target of a sequence call.
        /// </summary>
        /// <param name="seqCallModule"></param>
        /// <param name="usesCurrentFile"></param>
        /// <param name="moduleSeqFileAbsolutePath"></param>
        /// <param name="moduleSequenceName"></param>
        /// <param name="userCancelledSearch"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private static bool GetModuleInfoForOpen(SequenceCallModule seqCallModule, out bool usesCurrentFile, out string moduleSeqFileAbsolutePath, out string moduleSequenceName, out bool userCancelledSearch, out string errorMsg, FindFilePromptOptions findFilePromptOptions)
        {
            // Resolves the file and sequence a sequence call step targets. Every out value is
            // reset first. Failures, including those raised as exceptions, return false with
            // errorMsg set; a user cancel in FindFile comes back through userCancelledSearch.
            bool rc = false;
            usesCurrentFile = false;
            moduleSeqFileAbsolutePath = "";
            moduleSequenceName = "";
            userCancelledSearch = false;
            // Empty until a failure fills it.
            errorMsg = "";

            try
            {
                // A call into the current file needs no path lookup; only the sequence name is
                // resolved below.
                if (seqCallModule.UseCurrentFile)
                {
                    // Reports that the call stays in the current file.
                    usesCurrentFile = true;
                    // Success so far; the sequence name is resolved next.
                    rc = true;
                }
                else
                {
                    //   We can't find the file name or sequence name if the path or sequence name is specified by an expression.
                    if (seqCallModule.SpecifyByExpression)
                    {
                        // Caught by the handler at the end of this method, which turns the message
                        // into errorMsg.
                        throw new Exception(MainForm.RString("SEQUENCING ADAPTER", "CANT_EVAL_MODULE_SEQFILE_PATH_DESC"));
                    }

                    // The file path the call names.
                    string seqFilePath = seqCallModule.SequenceFilePath;

                    //if the seqfile doesn't point anywhere, we can't open it.
                    if (seqFilePath == "")
                    {
                        // Reports failure.
                        rc = false;
                        // Error for a module that names no file.
                        errorMsg = MainForm.RString("TE_ERRORS", "TE_MODULE_NOT_SPECIFIED");
                    }
                    else if (seqCallModule.MultithreadingAndRemoteExecOption == SeqCallMultithreadOptions.SeqCallMultithreadOption_RunSequenceRemotely && !NationalInstruments.TestStand.TSUtils.TSPath.UsesUNC(seqFilePath))
                    {
                        // A remote call can be opened only when its path uses UNC form.
                        rc = false;
                        // Error for a non-UNC remote path.
                        errorMsg = MainForm.RString("ERR_DESCR", "REMOTE_PATH_MUST_BE_UNC_FOR_OPENING");
                    }
                    else
                    {
                        // The file containing the calling step is passed to FindFile as its
                        // extensionSource.
                        NationalInstruments.TestStand.Interop.API.SequenceFile extensionSource = seqCallModule.AsModule().Step.Sequence.SequenceFile;
                        // FindFile resolves the path to an absolute path and may prompt as
                        // findFilePromptOptions allows. A false result sets the error below.
                        rc = MainForm.GetTSEngine().FindFile(seqFilePath,
                                                                out moduleSeqFileAbsolutePath,
                                                                out userCancelledSearch,
                                                                findFilePromptOptions,
                                                                FindFileSearchListOptions.FindFileSearchListOption_Default,
                                                                false,
                                                                extensionSource);
                        if (!rc)
                        {
                            // Reports failure.
                            rc = false;
                            // Error for a file that could not be found.
                            errorMsg = MainForm.RString("ERR_DESCR", "CANT_FIND_FILE");
                            // Puts the unresolved path into the message in place of %1.
                            errorMsg = errorMsg.Replace("%1", seqFilePath);
                        }
                        else
                        {
                            // The file was found.
                            rc = true;
                        }
                    }

                }

                // The sequence name is needed only once a file is known.
                if (rc)
                {
                    //now we've got a resolved file name, we need the name of the sequence
                    //a call in a new execution that uses a process model runs MainSequence
                    SeqCallMultithreadOptions remoteOpt = seqCallModule.MultithreadingAndRemoteExecOption;
                    // A new execution that does not call the new entry point falls to the else
                    // branch and uses the module's own sequence name.
                    SeqCallNewExecModelOptions newExecOpt = seqCallModule.NewExecutionModelOption;
                    // A call in a new execution that calls a new entry point targets MainSequence.
                    if (remoteOpt == SeqCallMultithreadOptions.SeqCallMultithreadOption_UseNewExecution && newExecOpt != SeqCallNewExecModelOptions.SeqCallNewExecModelOption_DoNotCallNewEntryPoint)
                    {
                        // Uses MainSequence as the target sequence.
                        moduleSequenceName = "MainSequence";
                    }
                    else
                    {
                        //   We can't find the file name or sequence name if the path or sequence name is specified by an expression.
                        if (seqCallModule.SpecifyByExpression)
                        {
                            // Caught below and turned into errorMsg, like the earlier throw.
                            throw new Exception(MainForm.RString("SEQUENCING ADAPTER", "CANT_EVAL_MODULE_SEQ_NAME_DESC"));
                        }

                        // The sequence name the module names.
                        moduleSequenceName = seqCallModule.SequenceName;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes errorMsg with false, so callers only need to check the
                // return value.
                errorMsg = e.Message;
                // Reports failure.
                rc = false;
            }

            // True when the target file and sequence were resolved.
            return rc;
        }

        /// <summary>
        /// Opens or switches to the target of a sequence call step. With a null step it uses the
        /// step at the cursor; steps without a sequence call module are ignored.
        /// </summary>
        public void DoOpenSequenceForSequenceModule(NationalInstruments.TestStand.Interop.API.Step step)
        {
            // A null step falls back to the step at the cursor.
            if (step == null)
                step = this.GetCurrentStep();
            // Only sequence call steps are acted on.
            if ((step != null) && (step.Module is NationalInstruments.TestStand.Interop.AdapterAPI.SequenceCallModule))
            {
                // The step's module as a sequence call.
                SequenceCallModule seqCallModule = step.Module as NationalInstruments.TestStand.Interop.AdapterAPI.SequenceCallModule;
                bool usesCurrentFile, userCancelledSearch;
                string moduleSeqFileAbsolutePath, moduleSequenceName, errorMsg;

                // Resolves the target using the default prompt options.
                bool guessedUpTheChainIfNecessary = GetModuleInfoForOpen(seqCallModule, out usesCurrentFile, out moduleSeqFileAbsolutePath, out moduleSequenceName, out userCancelledSearch, out errorMsg, FindFilePromptOptions.FindFilePromptOptions_Default);

                // On failure the else branch shows errorMsg instead.
                if (guessedUpTheChainIfNecessary)
                {
                    // The document that shows the target.
                    SequenceFileDocument sfd = null;
                    // Passed to the history suppressor below.
                    bool wasOpen = false;
                    if (usesCurrentFile)
                    {
                        // A call into the same file only switches content within this document.
                        sfd = this;  //content switch only
                    }
                    else
                    {
                        // Reuses an already open document for the file.
                        sfd = MainForm.GetMainForm().FindSequenceFileForm(moduleSeqFileAbsolutePath);
                        // Opens the file when no document shows it.
                        if (sfd == null)
                        {
                            // Opens a new document for the target file.
                            sfd = MainForm.GetMainForm().OpenSequenceFileDoc(moduleSeqFileAbsolutePath);
                            // Set true only when this call opened the document.
                            wasOpen = true;
                        }
                    }
                    // Nothing more happens when no document could be found or opened.
                    if (sfd != null)
                    {
                        // An empty name leaves the target document on its current sequence.
                        if (moduleSequenceName != "")
                        {
                            // The sequence switch happens inside a ViewHistoryListUpdateSuppressor
                            // scope for sfd, which is disposed before the cross-file history entry
                            // below is added.
                            using (ViewHistoryListUpdateSuppressor supressor = new ViewHistoryListUpdateSuppressor(sfd, wasOpen, false))
                            {
                                //  swap in the sequence if the module refers to a valid one
                                if(sfd.mSeqFileMgr.SequenceFile.SequenceNameExists(moduleSequenceName))
                                {
                                    // Makes the named sequence the shown and selected one.
                                    sfd.SelectNewActiveSequence(sfd.mSeqFileMgr.SequenceFile.GetSequenceByName(moduleSequenceName));
                                    // Shows the steps of that sequence.
                                    sfd.ShowStepsPane();
                                }
                                else
                                {
                                    //  if the sequence wasn't there, we need to expose the user to the sequence list so they can choose or create it    
                                    sfd.ShowSequencesPane();
                                }
                                
                            }
                        }


                        // Calls within the same file add no extra entry.
                        if (!usesCurrentFile)
                        {
                            //we've followed a sequence call into another file, so record where we came from
                            IHistoryListEntry newEntry = this.GetNewHistoryEntryForCurrentState(true);

                            // The entry describes this document's state and goes into the target's
                            // history, so going back from the target returns here.
                            if (newEntry != null)
                                sfd.AddEntryToViewHistoryList(newEntry, false, false);
                        }
                    }
                }
                else
                {
                    // The resource text leads the message.
                    string text = MainForm.RString("SEQUENCING ADAPTER", "UNABLE_TO_OPEN_SEQUENCE_CALL_MODULE_FILE");
                    // The error detail goes on its own line.
                    text += "\n";
                    // Adds the detail collected by GetModuleInfoForOpen.
                    text += errorMsg;
                    // Shows the message as an error.
                    MainForm.MsgBox(text, MessageBoxIcon.Error);
                }
            }
        }

        //this method is used to filter out locations into Hidden Sequences
        //these locations are very annoying if they left in the navigation history
        private bool FilterSequence(int seqIndex)
        {
            // Returns true when the location should be skipped. That happens only with a loaded
            // file, hidden properties not shown, and the sequence's flags having either bit of
            // 0x18 set. With no file, or with hidden properties shown, it returns false.
            bool AcceptLocation = true;
            // With no file loaded, nothing is filtered.
            if (SequenceFile != null)
            {
                // While the engine shows hidden properties, nothing is filtered.
                if (!MainForm.GetTSEngine().ShowHiddenProperties)  // * Allow GotoLocation on hidden items when ShowHiddenProps is TRUE
                {
                    // The sequence at the given index.
                    NationalInstruments.TestStand.Interop.API.Sequence seq = SequenceFile.GetSequence(seqIndex);
                    // The sequence as a property object, for reading its flags.
                    NationalInstruments.TestStand.Interop.API.PropertyObject propObject = seq.AsPropertyObject();
                    // The flags of the sequence object itself.
                    int flags = propObject.GetFlags("", 0);
                    // For example, flags 0x08 give a non-zero mask, so AcceptLocation is false and
                    // the method returns true.
                    AcceptLocation = (flags & 0x18) == 0;
                }
            }

            // Inverted, so true means filter out.
            return !(AcceptLocation);
        }

        /// <summary>
        /// Goes back to a history entry of this document: looks up the sequence by name, refuses
        /// hidden sequences and missing names with an error box, otherwise selects the sequence and
        /// shows the recorded pane.
        /// </summary>
        protected override void GotoLocationForLocalHistoryListEntry(IHistoryListEntry entry, bool forGoForward)
        {
            // Entries of other types are ignored.
            SeqFileHistoryListEntry sfhle = entry as SeqFileHistoryListEntry;

            if (sfhle != null)
            {
                // A negative index means the recorded sequence no longer exists.
                int seqIndex = mSeqFileMgr.SequenceFile.GetSequenceIndex(sfhle.mSequenceName);
                if (seqIndex >= 0)
                {
                    // A hidden sequence is reported instead of shown.
                    if (FilterSequence(seqIndex))
                    {
                        // Error for a hidden sequence.
                        string errMsg = MainForm.RString("ERR_DESCR", "CANT_GOTO_SEQ_BECAUSE_ITS_HIDDEN");
                        // Puts the sequence name into the message in place of %1.
                        errMsg = errMsg.Replace("%1", sfhle.mSequenceName);
                        // Shows the error.
                        MainForm.MsgBox(errMsg, MessageBoxIcon.Error);
                        // Hidden sequences are not shown.
                        return;
                    }

                    // The sequence is selected before the pane is shown.
                    SelectNewActiveSequence(mSeqFileMgr.SequenceFile.GetSequence(seqIndex));
                    // Shows the pane recorded in the entry.
                    switch (sfhle.mActiveView)
                    {
                        case SeqFileHistoryListEntry.ViewType.Sequences:
                            // Shows and activates the sequences pane.
                            MainForm.ShowDockablePane(this, mDockMgr, mSequencesListContainer, true);
                            break;
                        case SeqFileHistoryListEntry.ViewType.Steps:
                            // Shows and activates the steps pane.
                            MainForm.ShowDockablePane(this, mDockMgr, mStepsListContainer, true);
                            break;
                        case SeqFileHistoryListEntry.ViewType.Variables:
                            // Shows and activates the variables pane.
                            MainForm.ShowDockablePane(this, mDockMgr, mVariablesContainer, true);
                            break;
                    }
                }
                else
                {
                    // Error for a sequence that no longer exists.
                    string errMsg = MainForm.RString("ERR_DESCR", "NAMED_SEQUENCE_DOES_NOT_EXIST");
                    // Puts the sequence name into the message in place of %1.
                    errMsg = errMsg.Replace("%1", sfhle.mSequenceName);
                    // Shows the error.
                    MainForm.MsgBox(errMsg, MessageBoxIcon.Error);
                }                
            }
        }

        /// <summary>
        /// Records the sequence just left. The entry is built from the current state, but its name
        /// is replaced with the previous sequence, so going back returns to where the user came
        /// from. The forward list is cleared unless mSuppressViewHistoryForwardListClear is set.
        /// </summary>
        private void UpdateNavHistoryForSequenceChange(string oldSeqName)
        {
            // Same-document entry, so no file identity is stored.
            SeqFileHistoryListEntry sfhle = this.GetNewHistoryEntryForCurrentState(false) as SeqFileHistoryListEntry;
            // Replaces the name with the sequence that was left.
            sfhle.mSequenceName = oldSeqName;
    
            // While mSuppressViewHistoryListUpdate is set, no entry is added.
            if (!mSuppressViewHistoryListUpdate)
                AddEntryToViewHistoryList(sfhle, false, !mSuppressViewHistoryForwardListClear);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceFileDocument));
			this.mSeqFileMgr = new NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr();
			this.mDockMgr = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);

			#region UnpinnedTabAreas
			this._SeqFileDocUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqFileDocUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqFileDocUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqFileDocUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			#endregion

			this._SeqFileDocAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
			this.mSequenceFileDocumentToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.mToolbarDockAreaTop = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.mSeqFileMgr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mDockMgr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mSequenceFileDocumentToolbarsManager)).BeginInit();
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSeqFileMgr
			// 
			this.mSeqFileMgr.Enabled = true;
			this.mSeqFileMgr.Location = new System.Drawing.Point(16, 24);
			this.mSeqFileMgr.Name = "mSeqFileMgr";
			this.mSeqFileMgr.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqFileMgr.OcxState")));
			this.mSeqFileMgr.Size = new System.Drawing.Size(32, 32);
			this.mSeqFileMgr.TabIndex = 6;
			this.mSeqFileMgr.SequenceChanged += new NationalInstruments.TestStand.Interop.UI.Ax._SequenceFileViewMgrEvents_SequenceChangedEventHandler(this.mSeqFileMgr_SequenceChanged);
			this.mSeqFileMgr.SequenceFileChanged += new NationalInstruments.TestStand.Interop.UI.Ax._SequenceFileViewMgrEvents_SequenceFileChangedEventHandler(this.mSeqFileMgr_SequenceFileChanged);
			this.mDockMgr.HostControl = this;
			this.mDockMgr.LayoutStyle = Infragistics.Win.UltraWinDock.DockAreaLayoutStyle.CascadingTabGroups;
			this.mDockMgr.SplitterBarWidth = 25;
			this.mDockMgr.DragWindowColor = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.DragWindowColor;
			this._SeqFileDocUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this._SeqFileDocUnpinnedTabAreaLeft.Location = new System.Drawing.Point(5, 5);
			this._SeqFileDocUnpinnedTabAreaLeft.Name = "_SeqFileDocUnpinnedTabAreaLeft";
			this._SeqFileDocUnpinnedTabAreaLeft.Owner = this.mDockMgr;
			this._SeqFileDocUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 404);
			this._SeqFileDocUnpinnedTabAreaLeft.TabIndex = 8;
			this._SeqFileDocUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
			this._SeqFileDocUnpinnedTabAreaRight.Location = new System.Drawing.Point(651, 5);
			this._SeqFileDocUnpinnedTabAreaRight.Name = "_SeqFileDocUnpinnedTabAreaRight";
			this._SeqFileDocUnpinnedTabAreaRight.Owner = this.mDockMgr;
			this._SeqFileDocUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 404);
			this._SeqFileDocUnpinnedTabAreaRight.TabIndex = 9;
			this._SeqFileDocUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
			this._SeqFileDocUnpinnedTabAreaTop.Location = new System.Drawing.Point(5, 5);
			this._SeqFileDocUnpinnedTabAreaTop.Name = "_SeqFileDocUnpinnedTabAreaTop";
			this._SeqFileDocUnpinnedTabAreaTop.Owner = this.mDockMgr;
			this._SeqFileDocUnpinnedTabAreaTop.Size = new System.Drawing.Size(646, 0);
			this._SeqFileDocUnpinnedTabAreaTop.TabIndex = 10;
			this._SeqFileDocUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._SeqFileDocUnpinnedTabAreaBottom.Location = new System.Drawing.Point(5, 409);
			this._SeqFileDocUnpinnedTabAreaBottom.Name = "_SeqFileDocUnpinnedTabAreaBottom";
			this._SeqFileDocUnpinnedTabAreaBottom.Owner = this.mDockMgr;
			this._SeqFileDocUnpinnedTabAreaBottom.Size = new System.Drawing.Size(646, 0);
			this._SeqFileDocUnpinnedTabAreaBottom.TabIndex = 11;
			this._SeqFileDocAutoHideControl.Location = new System.Drawing.Point(0, 0);
			this._SeqFileDocAutoHideControl.Name = "_SeqFileDocAutoHideControl";
			this._SeqFileDocAutoHideControl.Owner = this.mDockMgr;
			this._SeqFileDocAutoHideControl.Size = new System.Drawing.Size(0, 0);
			this._SeqFileDocAutoHideControl.TabIndex = 12;
            
			this.mSequenceFileDocumentToolbarsManager.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
			this.mSequenceFileDocumentToolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
			this.mSequenceFileDocumentToolbarsManager.ShowQuickCustomizeButton = false;
			this.mSequenceFileDocumentToolbarsManager.ToolbarSettings.ToolSpacing = 10;
			this.mSequenceFileDocumentToolbarsManager.LockToolbars = true;
			this.mSequenceFileDocumentToolbarsManager.DesignerFlags = 1;
			this.mSequenceFileDocumentToolbarsManager.DockAreaAppearance.ImageBackground = ((System.Drawing.Image)(new System.Drawing.Bitmap(1, 1)));
			this.mSequenceFileDocumentToolbarsManager.MdiMergeable = false;
			this.mSequenceFileDocumentToolbarsManager.ShowFullMenusDelay = 500;
			this.mSequenceFileDocumentToolbarsManager.ShowShortcutsInToolTips = true;
			this.mToolbarDockAreaTop.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this.mToolbarDockAreaTop.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this.mToolbarDockAreaTop.Name = "mToolbarDockAreaTop";
			this.mToolbarDockAreaTop.ToolbarsManager = this.mSequenceFileDocumentToolbarsManager;
			// 
			// mSFMgr_workaround_for_activation_bugs_with_AX_Controls
			// 
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.Controls.Add(this.mSeqFileMgr);
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.Location = new System.Drawing.Point(32, 312);
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.Name = "mSFMgr_workaround_for_activation_bugs_with_AX_Controls";
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.Size = new System.Drawing.Size(80, 88);
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.TabIndex = 16;
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.Visible = false;
			// 
			// SeqFileDoc
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(656, 414);

			this.Controls.Add(this._SeqFileDocAutoHideControl);
            this.Controls.Add(this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls);
            this.Controls.Add(this._SeqFileDocUnpinnedTabAreaTop);
			this.Controls.Add(this._SeqFileDocUnpinnedTabAreaBottom);
			this.Controls.Add(this._SeqFileDocUnpinnedTabAreaLeft);
			this.Controls.Add(this._SeqFileDocUnpinnedTabAreaRight);

			this.Name = "SequenceFileDocument";
			this.Text = "SeqFileDoc";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SeqFileDoc_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.mSeqFileMgr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mDockMgr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mSequenceFileDocumentToolbarsManager)).EndInit();
			this.mSFMgr_workaround_for_activation_bugs_with_AX_Controls.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion

        #region IDocumentBase Members

        /// <summary>
        /// Navigates to a location in this file. Each case is tried in order: the step settings
        /// pane, the steps pane, the sequences pane, the variables view, then the sequence or file
        /// property dialogs. Attribute locations are then handled, and scrolling is deferred.
        /// </summary>
        public override void GotoLocation(NationalInstruments.TestStand.Interop.API.Locations locations)
        {
            // Bring this document to the front.
            this.Show();
            // Brings back a minimised window so the location is visible.
            Win32Interop.WindowsFunction.RestoreWindowIfMinimized(this);

            // Nothing after this runs once the view manager has been released.
            if (mSeqFileMgr != null)
            {
                //Get all locations settable from Sequence File Document (this form).
                NationalInstruments.TestStand.Interop.API.SequenceFile seqFile = this.SequenceFile;
                // The file viewed as a property object, whose property paths the locations use.
                NationalInstruments.TestStand.Interop.API.PropertyObject rootObject = (NationalInstruments.TestStand.Interop.API.PropertyObject)seqFile;

                // Set by the step settings pane's GotoLocation.
                StepSettingsCtrl.StepSettingsLocationTypes locType;
                // The step settings pane gets the first chance. If it takes the location, the
                // steps pane is shown without activation so focus can stay in that pane.
                bool setBySettingsCtrl = mStepEditManager.GotoLocation(rootObject, locations, out locType);
                if (setBySettingsCtrl)
                {
                    // Shows the steps pane without activating it.
                    this.ShowStepsPane(false);
                }
                else if (rootObject.Exists(locations[0].PropertyPath, 0))
                {
                    // The object the first location's property path points to.
                    NationalInstruments.TestStand.Interop.API.PropertyObject propObject = rootObject.GetPropertyObject(locations[0].PropertyPath, 0);

                    #region Evaluate some conditions to determine whether the location can be set to Steps pane / Sequences pane / Variables pane
                    //   Check whether the location is within a step group of a sequence.
                    bool isSeqBelongtoStepGroup = (propObject.Parent is NationalInstruments.TestStand.Interop.API.Sequence) &&
                                                ((int)locations[0].StepGroup != -1);
                    // A non-empty attributes path is left to GotoAttributeLocation at the end
                    // instead of a property dialog.
                    bool isAttributesValid = (locations[0].AttributesPath.Length > 0);

                    //check if destination is in the sequence file editor
                    bool locationOnSequenceFileSettingsXControl = (locations.ApplicationSite == NationalInstruments.TestStand.Interop.API.ApplicationSites.kLocationApplicationSiteSeqFileEditor)
                                || (locations.ApplicationSite == NationalInstruments.TestStand.Interop.API.ApplicationSites.kLocationApplicationSiteAllUris);

                    // Converts the location's element into the search element form that
                    // SetLocationForNextDialog takes.
                    int propertyElement = NationalInstruments.TestStand.TSUtils.MiscUtil.PropertyObjectElementToSearchElement(locations[0].Element);
                    #endregion

                    // Steps, except those targeted at a diagram site, and locations inside a step
                    // group of a sequence aimed at the file editor show the steps pane.
                    if ((propObject is NationalInstruments.TestStand.Interop.API.Step && locations.ApplicationSite != NationalInstruments.TestStand.Interop.API.ApplicationSites.kLocationApplicationSiteDiagram)
                        || (isSeqBelongtoStepGroup && locationOnSequenceFileSettingsXControl))
                    {
                        // Shows and activates the steps pane.
                        this.ShowStepsPane();

                        // For the test socket editor site, the location is marked found here.
                        if (locations.ApplicationSite == ApplicationSites.kLocationApplicationSiteTestSocketEditor)
                            locations.LocationFound = true;
                    }
                    else if (propObject is NationalInstruments.TestStand.Interop.API.Sequence && locationOnSequenceFileSettingsXControl && locations[0].Element != NationalInstruments.TestStand.Interop.API.PropertyObjectElements.kPropertyElementName)
                    {
                        // A sequence location, other than one on its name, shows the sequences
                        // pane.
                        this.ShowSequencesPane();
                    }
                    else if (this.VariablesViewControl.HasLocation(locations))
                    {
                        //Switch the active pane for UI control
                        GotoLocationInVariablesView(locations);
                    }
                    else if (seqFile.SequenceNameExists(locations[0].SequenceName) && locations[0].StepIndex < 0 && !isAttributesValid && locations.CanDisplayDialog)
                    {
                        // The target sequence.
                        NationalInstruments.TestStand.Interop.API.Sequence seq = seqFile.GetSequenceByName(locations[0].SequenceName);
                        // The location string is made relative to the sequence, so the dialog can
                        // open at that property.
                        string locationString = propObject.GetLocation(seq as NationalInstruments.TestStand.Interop.API.PropertyObject);
                        // Presets the location, selection start and length for the next dialog.
                        MainForm.GetTSEngine().SetLocationForNextDialog(locationString, propertyElement, locations[0].SelStart, locations[0].SelLength);
                        // Out value of the dialog call that is not read.
                        bool unused;
                        // Opens the sequence properties dialog.
                        MainForm.GetTSEngine().DisplaySequencePropDialog("", seq, false/*displayAsError*/, false/*disableTabs*/, false /*disableCheckbox*/, out unused);
                        // Marks the location as found.
                        locations.LocationFound = true;
                    }
                    else if ((locations[0].SequenceName.Length == 0) && !isAttributesValid && locations.CanDisplayDialog)
                    {
                        // Locations outside any sequence open the file properties dialog at the
                        // property path.
                        MainForm.GetTSEngine().SetLocationForNextDialog(locations[0].PropertyPath, propertyElement, locations[0].SelStart, locations[0].SelLength);
                        // Out value of the dialog call that is not read.
                        bool unused;
                        // Opens the file properties dialog.
                        MainForm.GetTSEngine().DisplaySeqFilePropDialog("", this.SequenceFile, false/*displayAsError*/, false /*disableCheckbox*/, false /*readOnly*/, out unused);
                        // Marks the location as found.
                        locations.LocationFound = true;
                    }
                }
                else
                {
                    // A path that does not exist in the file goes to the variables view.
                    this.GotoLocationInVariablesView(locations);
                }

                // go to the attribute location unless the step settings pane already showed a module or step type tab
                if (!setBySettingsCtrl || (locType != StepSettingsCtrl.StepSettingsLocationTypes.ModuleTab && locType != StepSettingsCtrl.StepSettingsLocationTypes.StepTypeTab))
                {
                    // Skipped only when the step settings pane already showed a module or step
                    // type tab.
                    GotoAttributeLocation(this.FileHolder, rootObject, locations);
                }

                // BeginInvoke runs ScrollSelection after the current message has been handled,
                // once the panes shown above have been updated. The locations travel as the sender
                // argument.
                MainForm.GetMainForm().BeginInvoke(new System.EventHandler(ScrollSelection), new object[] { locations });
            }
        }
        /// <summary>
        /// Receives the Locations object through sender, as passed by GotoLocation's BeginInvoke.
        /// </summary>
        private void ScrollSelection(object sender, System.EventArgs e)
        {
            // Scroll the selection into view
            NationalInstruments.TestStand.Interop.API.Locations locations = (NationalInstruments.TestStand.Interop.API.Locations)sender;

            // Only locations that name a step touch the steps views.
            if (locations[0].StepIndex >= 0)
            {
                // Every sequence view connected to the view manager gets the message.
                foreach (NationalInstruments.TestStand.Interop.UI.Support.SequenceViewConnection seqViewConnection in mSeqFileMgr.Connections.SequenceView)
                {
                    // The connection's control as a sequence view.
                    NationalInstruments.TestStand.Interop.UI.SequenceView view = seqViewConnection.UIControl as NationalInstruments.TestStand.Interop.UI.SequenceView;
                    // HandleRef keeps the view object reachable while the native call uses its
                    // window handle.
                    System.Runtime.InteropServices.HandleRef handleRef = new System.Runtime.InteropServices.HandleRef(view, new System.IntPtr(view.hWnd));
                    // WM_USER is the standard start of window-defined message numbers.
                    const int WM_USER = 0x0400;
                    // Sends the control-defined message WM_USER + 1 (0x0401) synchronously to the
                    // view window.
                    Win32Interop.WindowsFunction.SendMessage(handleRef, WM_USER + 1, System.IntPtr.Zero, System.IntPtr.Zero);
                }
            }
            if (locations[0].SequenceName.Length >= 0)
            {
                // Each connected sequence list is scrolled to its current item.
                foreach (NationalInstruments.TestStand.Interop.UI.Support.SequenceListConnection seqListConnection in mSeqFileMgr.Connections.SequenceList)
                {
                    // The connection's control as a list box; other types are skipped.
                    NationalInstruments.TestStand.Interop.UI.ListBox listbox = seqListConnection.UIControl as NationalInstruments.TestStand.Interop.UI.ListBox;

                    if (listbox != null)
                    {
                        // HandleRef keeps the list box reachable during the native call.
                        System.Runtime.InteropServices.HandleRef handleRef = new System.Runtime.InteropServices.HandleRef(listbox, new System.IntPtr(listbox.hWnd));
                        const int LVM_FIRST = 0x1000;
                        // LVM_ENSUREVISIBLE is the standard list-view message 0x1013.
                        const int LVM_ENSUREVISIBLE = (LVM_FIRST + 19);
                        // wParam is the current item index. An lParam of zero asks for the item to
                        // be made fully visible, not merely partly.
                        Win32Interop.WindowsFunction.SendMessage(handleRef, LVM_ENSUREVISIBLE, new System.IntPtr(listbox.ItemIndex), System.IntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the variables pane only when its panel does not already have focus, so a focused
        /// view is not re-activated, then lets the view select the location.
        /// </summary>
        private void GotoLocationInVariablesView(NationalInstruments.TestStand.Interop.API.Locations locations)
        {
            if (!this.VariablesViewControl.WndPropertyPanel.ContainsFocus)
            {
                // Shows and activates the variables pane.
                ShowVariablesPane();
            }
            // The view selects the location.
            VariablesViewControl.GotoLocation(locations);
        }

        #endregion

        /// <summary>
        /// Ignores notifications that report no new file, or that arrive before the constructor
        /// finished. Otherwise it tells the step edit manager, refreshes everything except the step
        /// edit manager, and rebuilds the step insertion pane's cached type tree.
        /// </summary>
        private void mSeqFileMgr_SequenceFileChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._SequenceFileViewMgrEvents_SequenceFileChangedEvent e)
        {
            if (e.newFile != null && this.mInitializationComplete)
            {
                // Tells the step edit manager that the file changed.
                mStepEditManager.NotifyOfSequenceFileChanged();
                // The step edit manager is excluded, having just been notified directly.
                this.RefreshViews(mStepEditManager, RefreshInfoFlags.kRefreshEverything);
                // Clears the insertion pane's cached step type tree and updates it.
                MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
            }
        }

        /// <summary>
        /// Returns true when the document may close. Each check runs only if no earlier one
        /// cancelled: the analyzer pane, committing step settings values, the save prompt, and the
        /// base form's closing event.
        /// </summary>
        public bool OkToClose()
        {
            // Set when any check cancels.
            bool cancel = false;

            NationalInstruments.TestStand.Interop.API.PropertyObjectFile propfile = this.FileHolder.FileObject;

            // Let the analyzer cancel the close
            if (!cancel)
            {
                // The analyzer pane returns false to stop the close.
                cancel = !MainForm.GetMainForm().AnalyzerPane.NotifySequenceFileDocumentClosing(this);
            }
            if (!cancel)
            {
                // Values still being edited in the step settings control must commit, or the close
                // is cancelled.
                if (!MainForm.GetMainForm().StepSettingsControl.CommitValues())
                {
                    // Cancels when the values could not be committed.
                    cancel = true;
                }
            }

            // A modified file asks whether to save it, unless the editor already asked for all files.
            if (!cancel && !MainForm.GetMainForm().mCloseWithoutPromptingToSave && !FileHolder.SaveForCloseWindow())
            {
                // Cancels when the save step refuses the close.
                cancel = true;
            }

            // Give the base form a chance to cancel the close.
            if (!cancel)
            {
                // The base form sets Cancel to stop the close.
                CancelEventArgs eventArgs = new CancelEventArgs();
                // Calls the base OnClosing directly, not this class's override, so the application
                // manager is not asked to close the file from here.
                base.OnClosing(eventArgs);
                if (eventArgs.Cancel)
                {
                    // Cancels when the base form cancelled.
                    cancel = true;
                }
            }

            // True means the document may close.
            return !cancel;
        }

        public void CleanupForClosing()
        {
            // The file object being closed.
            NationalInstruments.TestStand.Interop.API.PropertyObjectFile propfile = this.FileHolder.FileObject;

            // Paired with OnFileHolderDocOpened in the constructor.
            MainForm.GetMainForm().TypePalettes.OnFileHolderDocClosed(FileHolder);

            // Mark the file as closed.
            propfile.OpenStatus &= (~(int)(OpenFileFlags.kOpenFileForEdit)); // AND out the flag

            // Watch expressions tied to this file.
            NationalInstruments.TestStand.Interop.API.WatchExpressions globalWatchPanel
                            = MainForm.GetTSEngine().GetWatchExpressions(this.FileHolder.FileObject as SequenceFile, null, 0);
            // An empty path means the file was never saved to disk.
            if (propfile.Path == string.Empty)
            {
                // The SequenceFile is not associated with any file. Clear its watch expressions.
                globalWatchPanel.Clear();
            }

            // Lets the step edit manager tidy up before the panes are hidden.
            mStepEditManager.OnClose();

            // The three pane containers are hidden.
            this.mSequencesListContainer.Visible = false;
            this.mStepsListContainer.Visible = false;
            this.mVariablesContainer.Visible = false;

            // Closes the call graphs created from this document, then the sweep panes tied to this
            // file id.
            CloseAllSeqCallGraphsAttachedToThisFile();
            // Closes the sweep panes opened for this file's id.
            SweepTestVectorTableManager.CloseAllDynamicPanesAttachedToFile(propfile.Id);

            // Close this document unless it is already closing.
            if (!this.mClosingSequenceFile)
            {
                // Set before Close, so OnClosing does not ask the application manager to close the
                // file again. It is not reset afterwards.
                this.mClosingSequenceFile = true;
                // Closes the form.
                this.Close();
            }

            // Runs after Close. It reaches every open call graph document, including ones not in
            // this document's own list.
            NotifyAllSeqCallGraphsThatThisDocumentIsClosing(); //notify all the seq call graphs that exist maybe attached to this file
        }

        /// <summary>
        /// Asks the application manager to close the sequence file unless the file is already being closed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // When the user closes the window directly, closing is routed through the application
            // manager, and a false result cancels the window close. The flag is held during the
            // call and reset in finally, so a Close reached through CleanupForClosing in the
            // meantime does not repeat the request. base.OnClosing is not called here; OkToClose
            // calls it.
            if (!mClosingSequenceFile)
            {
                // Held during the application manager call.
                this.mClosingSequenceFile = true;
                try
                {
                    // Asks the application manager to close the file.
                    if (!MainForm.GetMainForm().mApplicationManager.CloseSequenceFile(mSeqFileMgr.SequenceFile))
                    {
                        // Cancels the window close when the file stayed open.
                        e.Cancel = true;
                    }
                }
                finally
                {
                    // Reset even if the application manager call throws.
                    this.mClosingSequenceFile = false;
                }
            }
        }

   
        public override IDocumentStepSelectionManager StepSelectionManager
        {
            get
            {
                // The step edit manager serves as the selection manager; it is null for documents
                // created without a file.
                return mStepEditManager;
            }
        }

        /// <summary>
        /// We store the expanded state of the variables view per sequence so that we can restore it if the user
        /// goes forwards and backwards through sequences. Each time we switch sequences we store the state.
        /// </summary>
        private class SequenceExpandedState
        {
            /// <summary>
            /// A snapshot of the variables view for one sequence: tree expansion, step-node
            /// expansion, scroll position, selection and the sequence name used as the key.
            /// </summary>
            private ExpandedState mExpandedState;
            /// <summary>
            /// Scroll position of the property panel when the snapshot was taken.
            /// </summary>
            private Point mScrollPosition;
            /// <summary>
            /// Selection of the view when the snapshot was taken.
            /// </summary>
            private SeqFileVariablesView.SelectionStates mSelection;
            /// <summary>
            /// The key used to find the snapshot again; empty when the context has no sequence.
            /// </summary>
            private string mSequenceName;
            /// <summary>
            /// Expansion of the step node only, kept apart from the whole-tree state.
            /// </summary>
            private ExpandedState mStepExpandedState;

            /// <summary>
            /// Must run while the outgoing tree is still rooted, because it reads the view's
            /// current root, expansion, scroll position and selection.
            /// </summary>
            public SequenceExpandedState(SequenceFileDocument seqFileDoc)
            {
                // The view's root cast to a sequence context; null when the root is a plain
                // container.
                SequenceContext sequenceContext = seqFileDoc.VariablesViewControl.Root.PropertyObject as SequenceContext;
                if (sequenceContext != null && sequenceContext.Sequence != null)
                {
                    // Keys the snapshot by the sequence name.
                    mSequenceName = sequenceContext.Sequence.Name;
                }
                else
                {
                    // Contexts without a sequence all share the empty name, so they share one
                    // stored snapshot.
                    mSequenceName = "";
                }

                // Expansion of the whole tree.
                mExpandedState = seqFileDoc.VariablesViewControl.WndPropertyPanel.GetCurrentExpandedState();

                // Starts from the step expansion saved earlier for the same sequence, so it
                // survives when the current tree has no populated step node.
                SequenceExpandedState curState = seqFileDoc.GetExpandedState(sequenceContext);
                if (curState != null)
                {
                    // Keeps the step expansion saved earlier.
                    mStepExpandedState = curState.mStepExpandedState;
                }
                else
                {
                    // A new ExpandedState(false) is used when this sequence has no earlier
                    // snapshot.
                    mStepExpandedState = new ExpandedState(false);
                }

                // Overwrites the step expansion when the tree currently has a step node.
                SaveStepExpansion(seqFileDoc.VariablesViewControl);
                // Records the scroll position.
                mScrollPosition = seqFileDoc.VariablesViewControl.WndPropertyPanel.ScrollPosition;
                // Records the selection.
                mSelection = seqFileDoc.VariablesViewControl.GetSelectionState();
            }

            /// <summary>
            /// Scans only the children already created, since data is populated lazily. The last
            /// child whose object is a Step wins. If none is found, the earlier step expansion is
            /// kept.
            /// </summary>
            private void SaveStepExpansion(VariablesViewNet variablesViewControl)
            {
                //find the step data among the children of the root
                System.Collections.ICollection createdChildren = ((DragonNet.Data)variablesViewControl.Root).GetCreatedChildren();
                VariablesViewData step = null;
                foreach (VariablesViewData data in createdChildren)
                {
                    // GetPropertyObject("", 0) gives the object the child data refers to.
                    if (data.PropertyObject.GetPropertyObject("", 0) is NationalInstruments.TestStand.Interop.API.Step)
                    {
                        // Remembers the last child that is a step.
                        step = data;
                    }
                }

                //we found the step, store the expanded state of it
                if (step != null)
                {
                    // Captures the expansion of the step node found.
                    this.mStepExpandedState = new ExpandedState(step);
                }
            }

            public void RestoreStepExpansion(VariablesViewNet variablesViewControl)
            {
                //    Find the step. We do this in two phases:
                //    1.  find the element for the step in the property object
                //    2.  find the data that matches the element (the data tends to be lazily populated, so this
                //        can't be done in one step).
                //    Note that there may be no step at all.

                int stepIdx = -1;
                // Searches the root's subproperties for the first whose object is a Step.
                for (int i = 0; i < variablesViewControl.Root.PropertyObject.GetNumSubProperties(""); i++)
                {
                    // Tests whether the subproperty's object is a step.
                    if ((variablesViewControl.Root.PropertyObject.GetNthSubProperty("", i, 0).GetPropertyObject("", 0)) is NationalInstruments.TestStand.Interop.API.Step)
                    {
                        // The index of the first step subproperty.
                        stepIdx = i;
                        // Stops at the first step.
                        break;
                    }
                }

                // The data child with the same index is used, and only if that many children
                // exist. An index of -1, meaning no step, restores nothing.
                if (stepIdx != -1 && stepIdx < ((DragonNet.Data)variablesViewControl.Root).GetNumChildren())
                {
                    // The data child at the step's position.
                    VariablesViewData step = ((DragonNet.Data)variablesViewControl.Root).GetChild(stepIdx) as VariablesViewData;
                    if (step != null)
                    {
                        // Applies the saved step expansion to that data.
                        this.mStepExpandedState.RestoreExpandedState(step);
                    }
                }
            }

            public ExpandedState ExpandedState
            {
                get
                {
                    return mExpandedState;
                }
            }

            public Point ScrollPosition
            {
                get
                {
                    return mScrollPosition;
                }
            }

            public SeqFileVariablesView.SelectionStates Selection
            {
                get
                {
                    return mSelection;
                }
            }

            public string SequenceName
            {
                get
                {
                    return mSequenceName;
                }
            }

        }

        // store the expansion state
        private void SaveExpandedState(SequenceExpandedState sequenceExpandedState)
        {
            // Replaces the entry with the same sequence name in place, or appends a new one, so
            // the list holds at most one snapshot per name.
            bool found = false;

            for (int tempIndex = 0; tempIndex < mExpandedStates.Count; tempIndex++)
            {
                // Matches by sequence name.
                if ((mExpandedStates[tempIndex] as SequenceExpandedState).SequenceName == sequenceExpandedState.SequenceName)
                {
                    found = true;
                    // Replaces the older snapshot.
                    mExpandedStates[tempIndex] = sequenceExpandedState;
                }
            }

            if (!found)
            {
                // First snapshot for this name.
                mExpandedStates.Add(sequenceExpandedState);
            }
        }

        // retrieve the expansion state
        private SequenceExpandedState GetExpandedState(SequenceContext sequenceContext)
        {
            // A context without a sequence matches the shared empty-name entry. A null context
            // returns null.
            string sequenceName = "";

            if (sequenceContext != null)
            {
                if (sequenceContext.Sequence != null)
                {
                    sequenceName = sequenceContext.Sequence.Name;
                }
                // Linear search; the first matching name is returned.
                for (int tempIndex = 0; tempIndex < mExpandedStates.Count; tempIndex++)
                {
                    if ((mExpandedStates[tempIndex] as SequenceExpandedState).SequenceName == sequenceName)
                    {
                        return mExpandedStates[tempIndex] as SequenceExpandedState;
                    }
                }
            }
            // Null when nothing matches.
            return null;
        }

        public override bool CanDoFind
        {
            get
            {
                // Find is always available for this document.
                return true;
            }
        }

        public NationalInstruments.TestStand.Interop.API.SequenceFile SequenceFile
        {
            get
            {
                // Null once Dispose has released the view manager.
                if (mSeqFileMgr != null)
                    return mSeqFileMgr.SequenceFile;
                else
                    return null;
            }
            set
            {
                // Assigns straight to the view manager.
                mSeqFileMgr.SequenceFile = value;
            }
        }

        /// <summary>
        /// Saves the currently loaded file out into a temp file for diffing against another file
        /// </summary>
        /// <returns>filename of temporary file on disk that is a snapshot of this workspace</returns>
        public string CreateTempCopyOfFileForDiffing()
        {
            // Builds a temp file name from the document's name and state, writes an INI copy of
            // the in-memory file there, and returns the path. The on-disk original is not read.
            // For example, a modified "Test.seq" gives "Test" plus the MODIFIED_IN_EDITOR text.
            string ext = mFileHolder.FileExtension;
            // The name stem passed to CreateTempFile.
            string filename;

            // A file that has a path is named after that file.
            if (!string.IsNullOrEmpty(FileHolder.FilePath))
            {
                // The file name without directory or extension.
                filename = Path.GetFileNameWithoutExtension(FileHolder.FilePath);

                if (FileHolder.IsModified)
                    filename = filename + " " + MainForm.RString("FILE_DIFFER", "MODIFIED_IN_EDITOR");
                else
                    filename = filename + " " + MainForm.RString("FILE_DIFFER", "OPEN_IN_EDITOR");
            }
            else
                filename = FileHolder.FileObject.DisplayName + " " + MainForm.RString("FILE_DIFFER", "UNSAVED_FILE");

            // The engine creates the temp file from the stem and the file holder's extension, and
            // returns its path.
            String realFilename = MainForm.GetTSEngine().CreateTempFile(filename, ext, "");

            //write a copy of the file as it is loaded in the editor rather than the file on disk
            NationalInstruments.TestStand.Interop.API.SequenceFile realFileContents = FileHolder.FileObject.AsPropertyObject().Clone("", 671121408) as NationalInstruments.TestStand.Interop.API.SequenceFile;
            // The path is set on the clone only, so the editor's file keeps its own path.
            realFileContents.Path = realFilename;
            //record the id of the file in the editor
            realFileContents.AsPropertyObject().GetPropertyObject("Data", 0).Attributes.SetValNumber("NI_TS_UNSAVED_FILE_ID", 1, FileHolder.FileObject.Id);
            // Writes the clone in INI format to the temp path.
            realFileContents.AsPropertyObjectFile().WriteFile(NationalInstruments.TestStand.Interop.API.WriteFileFormat.WriteFileFormat_Ini);

            // The temp file path.
            return realFilename;
        }

        /// <summary>
        /// Update the title bar caption for everything inside the docking manager to reflect the FileHolder
        /// </summary>
        public override void UpdateCaption()
        {
            // Type palettes update first, then the base caption, then toolbar states.
            MainForm.GetMainForm().TypePalettes.OnUpdateCaptionForFileHolder(this.FileHolder);

            // The base sets the captions of the form and its panes.
            base.UpdateCaption();  //set the caption for us and our container items

            // Refreshes tool states after the caption change.
            mStepsToolbarUpdater.UpdateToolbarItemsState();

        }

        /// <summary>
        /// We override the refresh method because numerous child controls have been 
        /// made dockable panes whose contents need updating
        /// </summary>
        /// <param name="objToExcludeFromRefreshing"></param>
        /// <param name="flags"></param>
        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // Does nothing, not even a caption update, when no file is loaded. Menu refreshes
            // reapply toolbar visibility. The main block runs for everything or file-changed
            // flags, or when the file's change count grew since the last refresh.
            // kRefreshMinImpact skips the heavy part but still refreshes the variables view and
            // the steps caption. The caption is always updated at the end.
            if (this.SequenceFile == null)
                return;
            // Toolbar visibility follows the menu manager setting on menu refreshes.
            if (((flags & RefreshInfoFlags.kRefreshMenus) != RefreshInfoFlags.kRefreshNone))
            {
                // Applies ShowDocumentToolbars to this document's toolbars.
                this.mSequenceFileDocumentToolbarsManager.Visible = MainForm.GetMainForm().mMenuManager.ShowDocumentToolbars;
            }

            // A plain kRefreshNone call still enters this block when the file was edited after the
            // last RecordChangeCount.
            if (((flags & RefreshInfoFlags.kRefreshEverything) != RefreshInfoFlags.kRefreshNone)
                            || ((flags & RefreshInfoFlags.kRefreshSequenceFileChanged) != RefreshInfoFlags.kRefreshNone)
                            || FileHolder.ChangeCountIncremented())
            {
                // Minimal-impact refreshes skip the view manager, step edit manager, type
                // palettes, analyzer and sweep panes. The step edit manager is also skipped for
                // file-changed refreshes and when it is the excluded object.
                if ((flags & RefreshInfoFlags.kRefreshMinImpact) == RefreshInfoFlags.kRefreshNone)
                {
                    // The view manager is skipped when it started the refresh.
                    if (mSeqFileMgr != null && objToExcludeFromRefreshing != mSeqFileMgr)
                    {
                        // After a refresh, the shown sequence is reset to the first selected
                        // sequence, or to null when none is selected.
                        mSeqFileMgr.Refresh();
                        if (mSeqFileMgr.SelectedSequences.Count > 0)
                        {
                            // The first selected sequence.
                            NationalInstruments.TestStand.Interop.API.Sequence selectedSeq = mSeqFileMgr.SelectedSequences[0];

                            // Shows the first selected sequence.
                            mSeqFileMgr.Sequence = selectedSeq;
                        }
                        else
                            mSeqFileMgr.Sequence = null;
                    }

                    //Refresh StepEdit                    
                    if (objToExcludeFromRefreshing != mStepEditManager && ((flags & RefreshInfoFlags.kRefreshSequenceFileChanged) == RefreshInfoFlags.kRefreshNone))
                        mStepEditManager.RefreshViews(flags);


                    //Refresh the type palettes
                    MainForm.GetMainForm().TypePalettes.OnRefreshAllViewsForFileHolder(this.FileHolder, flags);

                    //Refresh analyzer tabs
                    MainForm.GetMainForm().AnalyzerPane.RefreshSequenceFileTab(this);

                    //Refresh the sweep panes
                    SweepTestVectorTableManager.RefreshDynamicPanesForSequenceFile(mSeqFileMgr.SequenceFile.Id, mSeqFileMgr.Sequence, mStepEditManager.ExecutingUndoOrRedo);
                }

                // Refresh VariablesView
                if (objToExcludeFromRefreshing != VariablesViewControl)
                {
                    // Passes whether only values changed, so the view either refreshes values or
                    // rebuilds through OnSelectionChanged.
                    VariablesViewControl.RefreshViews((flags & RefreshInfoFlags.kRefreshValueOnly) != RefreshInfoFlags.kRefreshNone);
                }

                // Rebuilds the steps pane caption from the current sequence.
                UpdateStepsPaneCaption();

                // Stores the current change count, so an unchanged file does not trigger this
                // block on the next plain refresh.
                this.FileHolder.RecordChangeCount();
            }

            // Always updates the captions, including on calls that skipped the block above.
            UpdateCaption();
        }

        public override NationalInstruments.TestStand.Interop.API.UndoStack UndoStack
        {
            get
            {
                // Null once the view manager has been released.
                if (mSeqFileMgr != null)
                {
                    // The view manager's undo stack.
                    return mSeqFileMgr.UndoStack;
                }
                else
                {
                    // No view manager, no undo stack.
                    return null;
                }
            }

        }

        protected override void OnActivated(EventArgs e)
        {
            // Updates the selected property object on the managers before the base activation.
            this.VariablesViewControl.UpdateSelectedPropertyObjectOnManagers(true);
            // The base class's activation handling.
            base.OnActivated(e);
            // Reapplies the config file's entry point choice each time this document is activated,
            // because another document may have changed it.
            this.SetInitialExecutionEntryPointSelection();
        }



        /// <summary>
        /// Remove undo items that change station globals from the undo and redo stacks.
        /// </summary>
        public void RemoveUndoItemsThatEditStationGlobals()
        {
            // Both the undo and redo stacks are filtered.
            RemoveUndoItemsThatEditStationGlobals(this.UndoStack.UndoItems);
            RemoveUndoItemsThatEditStationGlobals(this.UndoStack.RedoItems);
        }

        // Remove undo items with edited file value equaling the station globals file.
        private static void RemoveUndoItemsThatEditStationGlobals(UndoItems items)
        {
            // Station globals are identified by the engine's globals file id.
            int stationGlobalsId = MainForm.GetTSEngine().GlobalsFile.Id;
            // Walks backwards, so removing item i does not move items not yet visited. With 3
            // items, removing index 1 leaves index 0 still correct to test next.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                // Items whose edited file is the station globals file are removed.
                if (items[i].EditedFile.Id == stationGlobalsId)
                    items.Remove(i);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Base enter handling runs first.
            base.OnEnter(e);
        
            // Remove undo items that edit station globals so that an undo from this document
            // does not apply the edit to the wrong place.
            if (UndoStack != null)
                RemoveUndoItemsThatEditStationGlobals();
        }

        /// <summary>
        /// Tells whether edits can be made to the current sequence.
        /// </summary>
        /// <param name="allowWhileExecuting">
        /// True if editing a sequence or step while executing is OK.
        /// False if editing a sequence or step while executing is not OK.
        /// </param>
        public bool CanEditSequence(bool allowWhileExecuting)
        {
            // Editing a sequence also needs a shown sequence; the file check comes from the file
            // holder.
            return FileHolder.CanEdit(allowWhileExecuting) && mSeqFileMgr.Sequence != null;
        }

        public bool CanEditSequenceFile(bool allowWhileExecuting)
        {
            // File-level editability only, with no shown sequence needed.
            return this.FileHolder.CanEdit(allowWhileExecuting);
        }

        /// <summary>
        /// Inserts a new step, sets the new step as active, prepares it for inline
        /// name editing and initiates the edit. Note that the type name is also used as
        /// the new step name if the type has no default name.
        /// </summary>
        /// <param name="typeName">Full name of the new step type to insert.</param>
        public bool InsertNewStep(string typeName, bool doInPlaceEditing)
        {
            // Inserts above the cursor row by default.
            return this.InsertNewStep(typeName, doInPlaceEditing, true /*insertAbove*/);
        }

        /// <summary>
        /// Inserts a new step at the selected item, sets the new step as active, prepares it for inline
        /// name editing and initiates the edit. Note that the type name is also used as
        /// the new step name if the type has no default name.
        /// </summary>
        /// <param name="typeName">Full name of the new step type to insert</param>        
        public bool InsertNewStep(string typeName, bool doInPlaceEditing, bool insertAbove)
        {
            // Determine the list index
            int selectIndex = mStepsList.CtlCursor;
            // The list row to insert at.
            int insertIndex;
            // With no cursor row, the position is the item index for StepGroup_Main and step -1.
            if (selectIndex == -1)
            {
                // List row for the Main group with step index -1.
                insertIndex = mStepsList.StepToItemIndex(NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Main, -1);
            }
            else
            {
                NationalInstruments.TestStand.Interop.API.StepGroups selectStepGroup;
                int selectStepIndex;
                // True when the cursor row maps to a step.
                bool itemIndexToStep = mStepsList.ItemIndexToStep(selectIndex, out selectStepGroup, out selectStepIndex);
                // Below a step means the next row. For example, cursor 4 on a step with
                // insertAbove false gives 5. Above, or a row that does not map to a step, keeps 4.
                insertIndex = (itemIndexToStep && !insertAbove) ? selectIndex + 1 : selectIndex;
            }

            // Inserts at the computed row.
            return InsertNewStep(insertIndex, typeName, doInPlaceEditing);
        }

        /// <summary>
        /// Creates a step of the given type, names it after the type's default name or, when that
        /// is empty, the type name, then inserts it at the given list row.
        /// </summary>
        public bool InsertNewStep(int listIndex, string typeName, bool doInPlaceEditing)
        {
            // New step of the given type.
            NationalInstruments.TestStand.Interop.API.Step step = MainForm.GetTSEngine().NewStep("", typeName);

            // The new step's type.
            NationalInstruments.TestStand.Interop.API.StepType stepType = step.StepType;
            // An empty default name falls back to the type name.
            String defaultName = stepType.GetDefaultName();
            if (defaultName != "")
                step.AsPropertyObject().Name = defaultName;
            else
                step.AsPropertyObject().Name = typeName;

            // Inserts at the given list row.
            return InsertStep(step, listIndex, doInPlaceEditing);
        }

        public bool InsertStep(NationalInstruments.TestStand.Interop.API.Step step, bool doInPlaceEditing)
        {
            // Passes VariablesViewNet.InsertBelow as the insertAbove argument.
            return (InsertStep(step, doInPlaceEditing, VariablesViewNet.InsertBelow));
        }

        public bool InsertStep(NationalInstruments.TestStand.Interop.API.Step step, bool doInPlaceEditing,
                            bool insertAbove)
        {
            // Determine the list index
            int selectIndex = mStepsList.CtlCursor;
            // The list row to insert at.
            int insertIndex;
            if (selectIndex == -1)
            {
                // List row for the Main group with step index -1.
                insertIndex = mStepsList.StepToItemIndex(NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Main, -1);
            }
            else
            {
                NationalInstruments.TestStand.Interop.API.StepGroups selectStepGroup;
                int selectStepIndex;
                // True when the cursor row maps to a step.
                bool itemIndexToStep = mStepsList.ItemIndexToStep(selectIndex, out selectStepGroup, out selectStepIndex);
                // Below a step means the next row; above keeps the cursor row.
                insertIndex = (itemIndexToStep && !insertAbove) ? selectIndex + 1 : selectIndex;
            }

            // Inserts at the computed row.
            return (InsertStep(step, insertIndex, doInPlaceEditing));
        }

        /// <summary>
        /// check if a step name exists at all in the sequence
        /// </summary>
        private bool StepNameExists(NationalInstruments.TestStand.Interop.API.Sequence sequence, String stepName)
        {
            // Checks the view manager's current sequence in setup, cleanup and main; every caller
            // passes that same sequence.
            return mSeqFileMgr.Sequence.StepNameExists(stepName, NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Setup)
                || mSeqFileMgr.Sequence.StepNameExists(stepName, NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Cleanup)
                || mSeqFileMgr.Sequence.StepNameExists(stepName, NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Main);
        }

        /// <summary>
        /// Inserts a step, sets the new step as active, prepares it for inline
        /// name editing and initiates the edit.
        /// </summary>
        /// <param name="listIndex">The list index to insert the step.</param>
        public bool InsertStep(NationalInstruments.TestStand.Interop.API.Step step, int listIndex, bool doInPlaceEditing)
        {
            // Stays false for every early return.
            bool inserted = false;

            // Set for the whole insertion and cleared in finally, also after the OnNewStep
            // substeps, so code that tests this static flag knows a step is being inserted.
            NationalInstruments.TestStand.SeqEdit.Support.FileHolderBase.sInsertingStep = true;

            try
            {
                // When the file cannot be prepared for editing, nothing is inserted and finally
                // clears the flag.
                if (!FileHolder.PrepareToEdit(false))
                    return false;

                // Determine the indices.
                NationalInstruments.TestStand.Interop.API.StepGroups insertStepGroup;
                // Index within the group where the step goes.
                int insertStepIndex;
                // A negative row appends the step to the end of the Main group.
                if (listIndex < 0)
                {
                    // Appends to the Main group.
                    insertStepGroup = NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Main;
                    // The index equal to the step count is past the last step.
                    insertStepIndex = mSeqFileMgr.Sequence.GetNumSteps(insertStepGroup);
                }
                else
                {
                    // Converts the list row into a group and index.
                    mStepsList.ItemIndexToStep(listIndex, out insertStepGroup, out insertStepIndex);
                    //  the list index may refer to a group header rather than a step; insert at the start of the group
                    if (insertStepIndex == -1)
                        insertStepIndex = 0;
                }

                //make the step name unique if necessary
                if (StepNameExists(mSeqFileMgr.Sequence, step.Name) && MainForm.GetConfigFile().MakeStepNamesUnique && (((step as NationalInstruments.TestStand.Interop.API.PropertyObject).GetFlags("", 0) & 0x4000000) == 0))
                {
                    // Renaming is skipped unless the name clashes, the config asks for unique
                    // names, and flag bit 0x4000000 is clear on the step. The suffix starts at 2.
                    String seqWorkName = step.Name;
                    // The first suffix tried.
                    int suffix = 2;
                    // Tries suffixes until the name is unused in any group.
                    while (StepNameExists(mSeqFileMgr.Sequence, seqWorkName))
                    {
                        // Each candidate is built from the original name. For example, with
                        // "Action" and "Action_2" taken, the result is "Action_3".
                        seqWorkName = step.Name + "_" + MiscUtil.IntToString(suffix, false);
                        // Next suffix.
                        suffix++;
                    }
                    // Applies the unique name.
                    step.Name = seqWorkName;
                }

                // Add the step to the sequence
                UndoItemCreator uic = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.kEditKindAddStep, mSeqFileMgr.SequenceFile.AsPropertyObjectFile(), "");
                // The undo creator captures the step from before the insertion until EndEdit.
                uic.BeginEdit(step.AsPropertyObject());

                // Adds the step to the current sequence.
                mSeqFileMgr.Sequence.InsertStep(step, insertStepIndex, insertStepGroup);

                // Adds the step's types to the file's used types.
                this.FileHolder.AddUsedTypes(step.AsPropertyObject(), null /* don't touch the steps UsedTypes */);

                // Ends the captured edit.
                uic.EndEdit();

                // Update the selection flags for the group of the new step.
                switch (insertStepGroup)
                {
                    // Each group clears its own bit of the selection flags: 64 for setup, 128 for
                    // main, 256 for cleanup.
                    case NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Setup:
                        // Clears the setup bit.
                        mSeqFileMgr.SelectedSteps.SelectionFlags &= ~64;
                        break;
                    case NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Main:
                        // Clears the main bit.
                        mSeqFileMgr.SelectedSteps.SelectionFlags &= ~128;
                        break;
                    case NationalInstruments.TestStand.Interop.API.StepGroups.StepGroup_Cleanup:
                        // Clears the cleanup bit.
                        mSeqFileMgr.SelectedSteps.SelectionFlags &= ~256;
                        break;
                }

                // Marks the file as modified.
                FileHolder.MarkAsModified();

                // Create the undo item after the insertion and remember how many undo items there are.
                UndoStack undoStack = uic.CreateAndPostUndoItem(0, ApplicationSites.kLocationApplicationSiteSeqFileEditor).UndoStack;
                // Taken after the add-step item is posted, so any growth comes from edits made by
                // the substeps.
                int startUndoCount = undoStack.UndoItems.Count;

                // Execute the "OnNewStep" substeps, if any
                StepType stepType = step.StepType;
                // Runs only substeps named OnNewStep, compared case-insensitively, in order. It
                // stops at the first one that requests cancellation.
                int numSubsteps = stepType.NumSubsteps;
                // Set when a substep asks to cancel.
                bool cancelAfterOnNewStepSubstep = false;
                for (int substepIndex = 0; substepIndex < numSubsteps; substepIndex++)
                {
                    // The substep's name.
                    var substepName = stepType.GetSubstep(substepIndex).Name;
                    if (MiscUtil.StringEqualsIgnoreCase(substepName, "OnNewStep")) // Only call "OnNewStep" substeps
                    {
                        // Refreshes the view manager before each substep.
                        mSeqFileMgr.Refresh();
                        // Runs the substep.
                        step.ExecuteSubstep(substepIndex, Type.Missing);
                        // A cancel from the substep ends the loop and undoes the insertion below.
                        if (step.CancelCurrentExecution)
                        {
                            // Records the cancel.
                            cancelAfterOnNewStepSubstep = true;
                            // Stops running further substeps.
                            break;
                        }
                    }
                }

                // Cleared before aggregation and undo, not only in finally.
                NationalInstruments.TestStand.SeqEdit.Support.FileHolderBase.sInsertingStep = false;

                // Combines the add-step item and the substeps' items into one. For example, start
                // 10 and end 12 aggregate 3 items: the add plus 2 substep edits.
                int endUndoCount = undoStack.UndoItems.Count;
                // group the add step edit and any subsequent edits in every OnNewStep substep into one undo item
                undoStack.AggregateTopUndoItems(endUndoCount - startUndoCount + 1, "", null, null);

                // If user cancels during OnNewStepSubstep execution, undo the insertion and its edits, then return false
                if (cancelAfterOnNewStepSubstep)
                {
                    // Undoes the combined item, removing the step and its substep edits.
                    undoStack.Undo();
                    // Drops the redo entry that the undo created, so the cancelled insertion
                    // cannot be redone.
                    undoStack.RedoItems.Remove(0);

                    // Reports that nothing was inserted.
                    return false;
                }

                // Here we rebuild the step selection (which may have a list already)
                NationalInstruments.TestStand.Interop.UI.Support.SelectedSteps selection = mSeqFileMgr.SelectedSteps;
                // The selection is rebuilt inside BeginUpdate, with EndUpdate in finally so it
                // runs even if a call throws.
                selection.BeginUpdate();
                try
                {
                    // Drops the old selection.
                    selection.Clear();
                    // Moves the cursor to the new step's row.
                    mStepsList.CtlCursor = mStepsList.StepToItemIndex(insertStepGroup, insertStepIndex);
                    // Selects the new step.
                    selection.AddStep(step);
                }
                finally
                {
                    selection.EndUpdate(); //doesn't cause a refresh, so we do a follow-up statement
                }

                // kRefreshNone still refreshes the views when the file holder reports that the
                // change count grew.
                RefreshViews(null, RefreshInfoFlags.kRefreshNone);
                // Tells the step settings control that a step was inserted.
                MainForm.GetMainForm().StepSettingsControl.NotifyOfInsertStep();

                // Starts in-place editing of the new step's name.
                if (doInPlaceEditing)
                    mStepsList.EditLabel();

                // Reached only after a successful insertion.
                inserted = true;

            }
            finally
            {
                // Cleared on every exit path, including exceptions and early returns.
                NationalInstruments.TestStand.SeqEdit.Support.FileHolderBase.sInsertingStep = false;
            }

            return inserted;
        }

        /// <summary>
        /// Inserts a sequence at the file index as one undoable edit. The views are refreshed
        /// before the undo item is posted. Returns false when the file cannot be prepared for
        /// editing.
        /// </summary>
        public bool InsertSequence(NationalInstruments.TestStand.Interop.API.Sequence sequence, int index)
        {
            // Stays false when editing is refused.
            bool inserted = false;

            if (FileHolder.PrepareToEdit(false))
            {
                // Insert this sequence to the sequence file
                UndoItemCreator uic = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.kEditKindCreateSequence, mSeqFileMgr.SequenceFile.AsPropertyObjectFile(), "");

                // Captures the sequence from before the insertion.
                uic.BeginEdit(sequence as PropertyObject);

                // Inserts the sequence at the given index.
                mSeqFileMgr.SequenceFile.InsertSequenceEx(index, sequence);

                // Adds the sequence's types to the file's used types.
                this.FileHolder.AddUsedTypes(sequence.AsPropertyObject(), null /* don't touch the steps UsedTypes */);

                // Ends the captured edit.
                uic.EndEdit();

                // Marks the file as modified.
                FileHolder.MarkAsModified();

                // Refreshes the views before the undo item is posted.
                RefreshViews(null, RefreshInfoFlags.kRefreshNone);

                // Posts the undo item for the insertion.
                uic.CreateAndPostUndoItem(0, ApplicationSites.kLocationApplicationSiteSeqFileEditor);

                // Reached only after a successful insertion.
                inserted = true;
            }

            return inserted;
        }

        #region Event handlers

        private void mStepsList_CreateContextMenu(Object sender, NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_CreateContextMenuEvent e)
        {
            // Converts the control-relative click point to screen coordinates before showing the
            // step view menu.
            MainForm.GetMainForm().mMenuManager.ShowContextMenu(mStepsList, "SEQFILE_STEPVIEW_CONTEXT_MENU", mStepsList.PointToScreen(new System.Drawing.Point(e.x, e.y)));
        }

        private void mSequencesList_CreateContextMenu(Object sender, NationalInstruments.TestStand.Interop.UI.Ax._ListBoxEvents_CreateContextMenuEvent e)
        {
            // Converts the control-relative click point to screen coordinates before showing the
            // sequence list menu.
            MainForm.GetMainForm().mMenuManager.ShowContextMenu(mSequencesList, "SEQFILE_SEQLIST_CONTEXT_MENU", mSequencesList.PointToScreen(new System.Drawing.Point(e.x, e.y)));
        }

        private void UpdateStepsPaneCaption()
        {
            // The caption becomes, for example, "Steps: MainSequence", or just the resource text
            // when no sequence is shown.
            string pane = MainForm.RString("SEQEDIT_SEQFILE_DOC", "STEPS_TAB");
            if (mSeqFileMgr.Sequence != null)
                pane = pane + ": " + mSeqFileMgr.Sequence.Name;
            // Sets the steps pane caption.
            mDockMgr.PaneFromControl(mStepsListContainer).Text = pane;

            // Refreshes toolbar state whenever the steps caption changes.
            mStepsToolbarUpdater.UpdateToolbarItemsState();
        }

        #endregion

        /// <summary>
        /// Notifies the document of the start of an edit so it can remember the original name of a sequence being renamed.
        /// </summary>
        public void BeginEditEvent(NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_BeginEditEvent e)
        {
            // Only sequence renames are recorded.
            if (e.editKind == EditKinds.kEditKindRenameSequence)
            {
                // Remember the name of the sequence being renamed
                int numObjects = e.objectsToEdit.GetNumElements();
                // The name is remembered only when exactly one object is being renamed.
                if (numObjects == 1)
                {
                    // The edited object as a sequence, or null.
                    NationalInstruments.TestStand.Interop.API.Sequence seq = e.objectsToEdit.GetPropertyObjectByOffset(0, 0) as NationalInstruments.TestStand.Interop.API.Sequence;
                    if (seq != null)
                    {
                        // Stored for EndEditEvent, which receives the sequence after renaming.
                        mSequenceBeingRenamed = seq.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Notifies the document of an edit event so it can do any appropriate work like updating
        /// the nav history list or updating any child seq call graph docs.
        /// </summary>
        public void EndEditEvent(NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_EndEditEvent e)
        {
            // Rename and delete edits are forwarded per edited object. Step insertions notify the
            // main form. Every edit kind then refreshes this document, leaving out a focused
            // variables view or step settings control.
            switch (e.editKind)
            {
                case EditKinds.kEditKindRenameSequence:
                case EditKinds.kEditKindDeleteSequence:
                case EditKinds.kEditKindDeleteStep:
                    {
                        // Number of edited objects.
                        int numEditedObjects = e.editedObjects.GetNumElements();
                        for (int i = 0; i < numEditedObjects; i++)
                        {
                            // Each edited object is tried first as a sequence, then as a step.
                            PropertyObject edited = e.editedObjects.GetPropertyObjectByOffset(i, 0);
                            // The edited object as a sequence, or null.
                            NationalInstruments.TestStand.Interop.API.Sequence seq = edited as NationalInstruments.TestStand.Interop.API.Sequence;
                            if (seq != null)
                            {
                                // The original name comes from BeginEditEvent.
                                if (e.editKind == EditKinds.kEditKindRenameSequence)
                                    OnSequenceRenamed(mSequenceBeingRenamed, seq);
                                else
                                    OnSequenceDeleted(seq);
                            }
                            else
                            {
                                // If not a sequence, then maybe a step
                                NationalInstruments.TestStand.Interop.API.Step step = edited as NationalInstruments.TestStand.Interop.API.Step;
                                // Objects that are neither sequences nor steps are ignored.
                                if (step != null)
                                {
                                    // Within these edit kinds, a step edited under the
                                    // rename-sequence kind is treated as renamed, and one under
                                    // either delete kind as deleted.
                                    if (e.editKind == EditKinds.kEditKindRenameSequence)
                                    {
                                        // Updates sweep pane captions for the step.
                                        OnStepRenamed(step);
                                    }
                                    else
                                    {
                                        // Removes the step's sweep pane.
                                        OnStepDeleted(step);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case EditKinds.kEditKindAddStep:
                    // Tells the main form a step was inserted.
                    MainForm.GetMainForm().NotifyOfInsertStep();
                    break;
                case EditKinds.kEditKindFileRename:
                    // No extra work for file renames.
                    break;
                case EditKinds.kEditKindCreateSequence:
                    // No extra work for new sequences.
                    break;
            }

            //Tell the panels to refresh themselves.
            Object objToExcludeFromRefreshing = null;
            // If this document's variables view has focus, don't refresh it explicitly.
            if (this.VariablesViewControl.ContainsFocus)
            {
                // Excludes the focused variables view from the refresh.
                objToExcludeFromRefreshing = this.VariablesViewControl;
            }
            else if (MainForm.GetMainForm().StepSettingsControl.ContainsFocus || (MainForm.GetActiveStepSettingsPanel() != null))
            {
                // The step edit manager is left out while the step settings control has focus or a
                // step settings panel is active.
                objToExcludeFromRefreshing = mStepEditManager;
            }
            // Refreshes the views, leaving out the chosen object.
            RefreshViews(objToExcludeFromRefreshing, RefreshInfoFlags.kRefreshNone);
        }

        private void OnSequenceRenamed(string originalName, NationalInstruments.TestStand.Interop.API.Sequence sequence)
        {
            //notify all seq call graph docs that one of its sequences has been renamed
            //Also notify all the documents that have references to prevent navigating back to those references
            foreach (Form childForm in MainForm.GetMainForm().MdiChildren)
            {
                // Every MDI document updates its navigation history for the rename; call graph
                // documents also update their graphs.
                DocumentBase doc = childForm as DocumentBase;
                // Non-document children are skipped.
                if (doc != null)
                {
                    // Updates history entries that use the old name.
                    doc.UpdateNavHistoryForSequenceRenamed(this, originalName, sequence.Name);

                    // Call graph documents also get the rename.
                    SequenceCallGraph.SequenceCallGraphDocument seqCallGraphDoc = doc as SequenceCallGraph.SequenceCallGraphDocument;
                    if (seqCallGraphDoc != null)
                    {
                        // Updates the graph for the renamed sequence.
                        seqCallGraphDoc.UpdateGraphForSequenceRenamed(this, originalName);
                    }
                }
            }
        }

        private void OnSequenceDeleted(NationalInstruments.TestStand.Interop.API.Sequence sequence)
        {
            // Sweep panes for steps in the deleted sequence are removed first.
            SweepTestVectorTableManager.RemoveDynamicPaneForStepsInSequence(sequence, mSeqFileMgr.SequenceFile.Id);

            //Notify all the documents that have references to prevent navigating back to those references
            foreach (Form childForm in MainForm.GetMainForm().MdiChildren)
            {
                // Every MDI document drops or updates history entries for the deleted sequence.
                DocumentBase doc = childForm as DocumentBase;
                if (doc != null)
                {
                    // Updates history entries for the deleted sequence.
                    doc.UpdateNavHistoryForSequenceDeleted(this, sequence.Name);
                }
            }
        }

        private void OnStepRenamed(NationalInstruments.TestStand.Interop.API.Step step)
        {
            // Updates the sweep pane caption for the renamed step.
            SweepTestVectorTableManager.UpdateCaptionForStep(step);            
        }
        private void OnStepDeleted(NationalInstruments.TestStand.Interop.API.Step step)
        {
            // Removes the sweep pane tied to the deleted step in this file.
            SweepTestVectorTableManager.RemoveDynamicPaneForStep(step, mSeqFileMgr.SequenceFile.Id);
        }

        public override void OnPathChangedBySaveAs(string originalPath)
        {
            //Notify all the documents that have references to prevent navigating back to those references
            foreach (Form childForm in MainForm.GetMainForm().MdiChildren)
            {
                // Every MDI document updates history entries that stored the old path.
                DocumentBase doc = childForm as DocumentBase;
                if (doc != null)
                {
                    // Updates history entries that stored the old path.
                    doc.UpdateNavHistoryForSequenceFileSaveAs(this, originalPath);
                }
            }

            foreach (SeqEdit.SequenceCallGraph.SequenceCallGraphDocument graphDoc in mSequenceCallGraphList)
            {
                // Each call graph of this document gets the new display name in place of %1 in its
                // title.
                String titleBarText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DOCUMENT_TITLE");
                titleBarText = titleBarText.Replace("%1", FileHolder.DisplayName);
                // Sets the graph document's title.
                graphDoc.Text = titleBarText;
            }

            // Sweep pane captions for this file's steps follow the new name.
            SweepTestVectorTableManager.UpdateCaptionForAllStepsInSequenceFile(mSeqFileMgr.SequenceFile.Id);
            //refresh the type palettes
            MainForm.GetMainForm().TypePalettes.RefreshViews(null, RefreshInfoFlags.kRefreshEverything | RefreshInfoFlags.kRefreshValueOnly);
        }

        private void mSeqFileMgr_SequenceChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._SequenceFileViewMgrEvents_SequenceChangedEvent e)
        {
            // The caption is refreshed for every change, including a change to no sequence.
            UpdateStepsPaneCaption();

            // A change to no sequence resets the tracking, so the next change records no history
            // entry.
            if (e.newSequence == null)
            {
                // Resets the tracked name.
                mPrevSelectedSequence = "";
                // Nothing more to record.
                return;
            }
            //record the previously selected sequence in the navigation history
            if (mPrevSelectedSequence != "")
            {
                // Records the sequence just left.
                UpdateNavHistoryForSequenceChange(mPrevSelectedSequence);
            }
            // Remembered for the next change.
            mPrevSelectedSequence = e.newSequence.Name;
        }

        /// <summary>
        /// True when no execution other than a controller execution is running. An empty collection
        /// also gives true.
        /// </summary>
        internal static bool OnlyControllerExecutionIsRunning(NationalInstruments.TestStand.Interop.UI.Executions executions)
        {
            ExecutionRunStates runState;
            ExecutionTerminationStates termState;
            foreach (NationalInstruments.TestStand.Interop.API.Execution execution in executions)
            {
                // Reads the run and termination states.
                execution.GetStates(out runState, out termState);
                // A running execution that is not a controller gives false.
                if (runState == ExecutionRunStates.ExecRunState_Running && !execution.IsController)
                    return false;
            }
            // No blocking execution was found.
            return true;
        }

        /// <summary>
        /// Uses the point stored at mouse-down to find the clicked step. Sequence call steps open
        /// their target, except steps of type NI_LV_RunVIAsynchronously. Other modules open their
        /// code for editing when allowed. COM errors are shown to the user.
        /// </summary>
        private void mStepsList_DblClick(object sender, System.EventArgs e)
        {
            try
            {
                // The step under the stored mouse-down point, or null.
                NationalInstruments.TestStand.Interop.API.Step targetStep = GetStepAtSequenceViewClickLocation(mLastStepListClickLocation.X, mLastStepListClickLocation.Y);
                // Clicks off any step, or on a step without a module, do nothing.
                if ((targetStep != null) && (targetStep.Module != null))
                {
                    // Sequence call steps open their target.
                    if (targetStep.Module is SequenceCallModule)
                    {
                        // Steps of this type do not open their target.
                        if(targetStep.StepType.Name != "NI_LV_RunVIAsynchronously")
                            DoOpenSequenceForSequenceModule(targetStep);
                    }
                    else
                    {
                        //Allow editing of code if no execution is running, and for LabVIEW modules also if only the controller execution is running
                        if ((MainForm.GetMainForm().ApplicationManager.Executions.NumRunning == 0) ||
                            (targetStep.Module is NationalInstruments.TestStand.Interop.AdapterAPI.LabVIEWModule && OnlyControllerExecutionIsRunning(MainForm.GetMainForm().ApplicationManager.Executions)))
                        {
                            // The step's CanEditCode must also allow editing.
                            if (targetStep.CanEditCode)
                            {
                                //collect the source paths of the module to validate them before editing
                                List<String> pathToValidate = new List<string>();

                                // Only one of these casts is checked, in the order LabVIEW, common
                                // C (which can also be a DLL module), .NET, then LabVIEW NXG.
                                LabVIEWModule lvModule = targetStep.Module as LabVIEWModule;
                                CommonCModule commonCModule = targetStep.Module as CommonCModule;
                                DllModule dllModule = targetStep.Module as DllModule;
                                DotNetModule dotNetModule = targetStep.Module as DotNetModule;
                                LabVIEWNXGModule lvnxgModule = targetStep.Module as LabVIEWNXGModule;

                                if (lvModule != null)
                                {
                                    // A LabVIEW module with no VI type contributes no path,
                                    // leaving the list empty so code is not edited.
                                    if (lvModule.VIType != LabVIEWVITypes.kVITypeNone)
                                    {
                                        // The VI's absolute path.
                                        string absVIPath;
                                        // Gets the VI's absolute path.
                                        lvModule.GetVIAbsolutePath(out absVIPath);
                                        // Adds the VI path.
                                        pathToValidate.Add(absVIPath);
                                    }

                                }
                                else if (commonCModule != null)
                                {
                                    // The source file is always checked.
                                    pathToValidate.Add(commonCModule.SourceFilePath);
                                    // Whether the project file must also exist.
                                    bool requireExistingProject = true;
                                    // A DLL module whose code creation target is the function
                                    // locator does not need an existing project file.
                                    if (dllModule != null && dllModule.CodeCreationTarget == DllCodeCreationTargets.kCCTFunctionLocator)
                                    {
                                        // No project file is required.
                                        requireExistingProject = false;
                                    }
                                    if (requireExistingProject)
                                    {
                                        // The project file must also be found.
                                        pathToValidate.Add(commonCModule.ProjectFilePath);
                                    }
                                }
                                else if (dotNetModule != null)
                                {
                                    // .NET modules check their solution, project and source files.
                                    pathToValidate.Add(dotNetModule.SolutionFilePath);
                                    // The project file.
                                    pathToValidate.Add(dotNetModule.ProjectFilePath);
                                    // The source file.
                                    pathToValidate.Add(dotNetModule.SourceFilePath);
                                }
                                else if (lvnxgModule != null)
                                {
                                    // LabVIEW NXG modules check the project path and the VI's
                                    // absolute path.
                                    pathToValidate.Add(lvnxgModule.ProjectPath);
                                    // The VI's absolute path.
                                    string absVIPath;
                                    // Gets the VI's absolute path.
                                    lvnxgModule.GetVIAbsolutePath(out absVIPath);
                                    // Adds the VI path.
                                    pathToValidate.Add(absVIPath);
                                }

                                // EditCode runs only when every collected path was found.
                                if (ValidateModuleSourcePaths(pathToValidate, SequenceFile))
                                    targetStep.EditCode();
                            }
                        }
                    }
                }
             }
             catch (COMException ex)
             {
                // Reports the COM error to the user.
                MainForm.DisplayException(ex);
             }
        }

        /// <summary>
        /// Validates a list of paths with FindFile.
        /// </summary>
        /// <param name="pathsToValidate">The list of paths to validate with FindFile.</param>
        /// <param name="sequenceFile">SequenceFile to be passed to FindFile.</param>
        /// <returns>
        /// False if the list is empty or the path could not be validated.
        /// True if all the paths were validated.
        /// </returns>
        internal static bool ValidateModuleSourcePaths(List<String> pathsToValidate, NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile)
        {
            // An empty list counts as failure, so callers do not edit code when no paths were
            // collected.
            if (pathsToValidate.Count == 0)
                return false;
            // Checks each path in order.
            foreach (String s in pathsToValidate)
            {
                // Whether the user cancelled the search.
                bool userCancelledSearch;
                // The resolved absolute path.
                string absolutePath;
                // FindFile may let the user browse. The first path not found, or a cancelled
                // browse, returns false without checking the rest.
                if (!MainForm.GetTSEngine().FindFile(s, out absolutePath, out userCancelledSearch, FindFilePromptOptions.FindFilePromptOption_AllowBrowse,
                            FindFileSearchListOptions.FindFileSearchListOption_AttemptSearch, false, sequenceFile))
                    return false;
            }

            // Every path was found.
            return true;
        }
        //Store the last mouse click (it is locally stored because filling a context menu overwrites the current ctlCursor)
        private void mStepsList_MouseDown(object sender, NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_MouseDownEvent e)
        {
            // Stores the mouse-down point for the double-click handler.
            mLastStepListClickLocation = new Point(e.x, e.y);
        }

        private void SeqFileDoc_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only right clicks on the form itself show the document view menu.
            if (e.Button == MouseButtons.Right)
            {
                // Show the context menu for the SeqFileDoc form
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(null, "SEQFILE_VIEW_MENU", this.PointToScreen(new System.Drawing.Point(e.X, e.Y)));
            }
        }

        private void mStepEditManager_SelectionChanged(object sender, EventArgs e)
        {
            // Forwards the step edit manager's selection change.
            OnSelectionChanged();
        }

        /// <summary>
        /// the selection for this document changed, let's update our state
        /// We can be blunt about how often we execute this code,
        /// since we keep an expansion state.
        /// </summary>
        public void OnSelectionChanged()
        {
            // Forward the SelectedSteps from the StepEditManager to the variables view
            this.VariablesViewControl.SelectedSteps = StepSelectionManager.SelectedSteps;
            // The edit context that becomes the new root.
            SequenceContext newContext = mStepEditManager.EditContext;
            // Reset on every selection change.
            mInsertAbove = true;

            // The outgoing state is saved and the tree rebuilt inside the scope returned by
            // NewAutoUpdate, which is disposed at the end.
            using (this.VariablesViewControl.NewAutoUpdate())
            {
                // save the expansion state, tear down the old tree, make a new tree
                SequenceExpandedState sequenceExpandedState = new SequenceExpandedState(this);
                // Saved before SetRoot, because the snapshot reads the outgoing root and tree.
                this.SaveExpandedState(sequenceExpandedState);
                // Passes the file holder to the view again.
                this.VariablesViewControl.FileHolder = this.FileHolder;

                // use an empty container as the root if the context has no sequence file
                PropertyObject newRoot = newContext as PropertyObject;
                // A context without a file gets an empty container as root instead of the context.
                if (newContext.SequenceFile == null)
                    newRoot = MainForm.GetTSEngine().NewPropertyObject(NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, false, "", 0);
                // Makes the new object the root.
                this.VariablesViewControl.SetRoot(newRoot);
                // Rebuilds the tree from the new root.
                this.VariablesViewControl.Rebuild();

                // restore any previous expansion state
                SequenceExpandedState prevState = GetExpandedState(mStepEditManager.EditContext);
                // The snapshot is found by the new context's sequence name. Expansion, step
                // expansion and selection are restored before the scroll position, so the saved
                // position applies to the restored layout.
                if (prevState != null)
                {
                    // Restores the whole-tree expansion.
                    this.VariablesViewControl.WndPropertyPanel.RestoreExpandedState(prevState.ExpandedState);
                    // Restores the step node's expansion.
                    prevState.RestoreStepExpansion(this.VariablesViewControl);
                    // Restores the selection.
                    this.VariablesViewControl.RestoreSelectionState(prevState.Selection);
                    // Restores the scroll position last.
                    this.VariablesViewControl.ScrollPosition = prevState.ScrollPosition;
                }
                else
                {
                    // A sequence without a snapshot gets a new ExpandedState(true).
                    this.VariablesViewControl.WndPropertyPanel.RestoreExpandedState(new ExpandedState(true));
                }
            }
        }

        /// <summary>
        /// Checks whether a data object is one of the first three children of the root, i.e. locals, parameters or file globals.
        /// </summary>
        /// <param name="data">The data for which we need to check root property.</param>
        /// <param name="index"> The index of the data.</param>
        /// <returns></returns>
        public bool DataIsLocalsOrParametersOrFileGlobals(DragonNet.Data data, int index)
        {
            // A grandparent of null means the data's parent is the root, so the data is a
            // top-level node. Its index must be 0, 1 or 2.
            return data.GetParentData().GetParentData() == null && index >= 0 && index <= 2;
        }

        /// <summary>
        /// Displays a graph of sequence call targets for a client sequence file
        /// </summary>
        /// <param name="clientSeqFileId"></param>
        /// <param name="clientSeqFilePath"></param>
        internal void DisplaySeqCallGraphWithClientSequenceFileInfo(int clientSeqFileId, string clientSeqFilePath)
        {
            // Creates, shows and fills a graph, then adds this document's state to the graph's
            // history, like the other Display methods below.
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument newSeqCallGraphDoc = NewSeqCallGraphDoc();

            // Shows the new graph document.
            newSeqCallGraphDoc.Show();
            // Activates it.
            newSeqCallGraphDoc.Activate();
            // Fills the graph from the selected sequences and the client file's id and path.
            newSeqCallGraphDoc.DisplaySeqCallGraphWithClientSequenceFileInfo(this, mSeqFileMgr.SelectedSequences, clientSeqFileId, clientSeqFilePath);

            // The entry for this document's current state.
            IHistoryListEntry newEntry = this.GetNewHistoryEntryForCurrentState(true);

            // Added to the graph's history, so going back returns to this document.
            if (newEntry != null)
                newSeqCallGraphDoc.AddEntryToViewHistoryList(newEntry, false, false);
        }

        /// <summary>
        /// Displays the hierarchy.
        /// </summary>
        public void DisplaySeqCallGraphForFile()
        {
            // New graph document for this file.
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument newSeqCallGraphDoc = NewSeqCallGraphDoc();

            // Shows the graph document.
            newSeqCallGraphDoc.Show();
            // Activates it.
            newSeqCallGraphDoc.Activate();
            // Fills the graph with the whole file's hierarchy.
            newSeqCallGraphDoc.DisplaySeqFileHierarchyforSequenceFile(this);

            // The entry for this document's current state.
            IHistoryListEntry newEntry = this.GetNewHistoryEntryForCurrentState(true);

            // Added to the graph's history, so going back returns to this document.
            if (newEntry != null)
                newSeqCallGraphDoc.AddEntryToViewHistoryList(newEntry, false, false);
        }

        /// <summary>
        /// Displays the hierarchy of the selected sequences.
        /// </summary>
        /// <param name="sequenceShowInStepsControlOnly">true to use the sequence shown in the steps pane instead of the selection</param>
        public void DisplaySeqCallGraphForCurrentSelection(bool sequenceShowInStepsControlOnly)
        {
            // New graph document for this file.
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument newSeqCallGraphDoc = NewSeqCallGraphDoc();

            // Shows the graph document.
            newSeqCallGraphDoc.Show();
            // Next, because | binds tighter than &&, the shown sequence becomes the only selection
            // only when one is shown and either nothing is selected or the caller asked for it.
            newSeqCallGraphDoc.Activate();

            // if there's no selection, or the caller asks for it, use the active sequence as the selection
            if (mSeqFileMgr.SelectedSequences.Count == 0 | sequenceShowInStepsControlOnly && mSeqFileMgr.Sequence != null)
                this.SelectNewActiveSequence(mSeqFileMgr.Sequence);

            // Fills the graph from the selected sequences.
            newSeqCallGraphDoc.DisplaySeqFileHierarchyforSelectedSeqs(this, mSeqFileMgr.SelectedSequences);

            // The entry for this document's current state.
            IHistoryListEntry newEntry = this.GetNewHistoryEntryForCurrentState(true);

            // Added to the graph's history, so going back returns to this document.
            if (newEntry != null)
                newSeqCallGraphDoc.AddEntryToViewHistoryList(newEntry, false, false);
        }


        public void DisplaySeqCallGraphUsingProcessModel(int entryPointSequenceIndex)
        {
            // New graph document for this file.
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument newSeqCallGraphDoc = NewSeqCallGraphDoc();

            // Shows the graph document.
            newSeqCallGraphDoc.Show();
            // Activates it.
            newSeqCallGraphDoc.Activate();
            // Fills the graph through the process model, starting from the given entry point
            // index.
            newSeqCallGraphDoc.DisplaySeqFileHierarchyProcessModel(this, entryPointSequenceIndex);

            // The entry for this document's current state.
            IHistoryListEntry newEntry = this.GetNewHistoryEntryForCurrentState(true);

            // Added to the graph's history, so going back returns to this document.
            if (newEntry != null)
                newSeqCallGraphDoc.AddEntryToViewHistoryList(newEntry, false, false);

        }

        private SeqEdit.SequenceCallGraph.SequenceCallGraphDocument NewSeqCallGraphDoc()
        {
            // Creates a graph document as an MDI child, records it, and numbers titles once there
            // is more than one. The first gets ":1" when the second is added as ":2", and a third
            // is added as ":3".
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument newSeqCallGraphDoc = new SeqEdit.SequenceCallGraph.SequenceCallGraphDocument(false);
            // The graph document becomes an MDI child of the main form.
            newSeqCallGraphDoc.MdiParent = MainForm.GetMainForm();

            // True when at least one graph already exists.
            bool addingNonFirstGraphChild = mSequenceCallGraphList.Count > 0;

            //we are about to add the second child of the same sequence file. Rename the first one by appending :1.
            if (addingNonFirstGraphChild && (mSequenceCallGraphList.Count == 1))
            {
                // The only existing graph document.
                SeqEdit.SequenceCallGraph.SequenceCallGraphDocument firstChildGraphDoc = mSequenceCallGraphList[0];
                // Count is still 1 here, so the first graph becomes ":1".
                firstChildGraphDoc.Text = firstChildGraphDoc.Text + ":" + mSequenceCallGraphList.Count.ToString();
                // Refreshes the first graph's caption.
                mSequenceCallGraphList[0].UpdateCaption();
            }

            // The close handler removes the graph from the list and renumbers the rest.
            newSeqCallGraphDoc.FormClosed += new FormClosedEventHandler(this.mSeqCallGraphDoc_FormClosed);
            // Inserting at Count appends, so list order is creation order.
            mSequenceCallGraphList.Insert(mSequenceCallGraphList.Count, newSeqCallGraphDoc);

            // Title template with %1 for the file name.
            String titleBarText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DOCUMENT_TITLE");
            // The display name without its extension replaces %1.
            titleBarText = titleBarText.Replace("%1", Path.GetFileNameWithoutExtension(FileHolder.DisplayName));

            // Count already includes the new document, so the second graph gets ":2".
            if (addingNonFirstGraphChild)
                titleBarText = titleBarText + ":" + mSequenceCallGraphList.Count.ToString();

            // Sets the new graph's title.
            newSeqCallGraphDoc.Text = titleBarText;

            // The new graph document.
            return newSeqCallGraphDoc;
        }

        /// <summary>
        /// Unsubscribes, removes the closed graph, and retitles the rest. A single remaining graph
        /// loses its number; two or more are renumbered 1 to n by position; none left means nothing
        /// to retitle.
        /// </summary>
        private void mSeqCallGraphDoc_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The graph document that closed.
            SeqEdit.SequenceCallGraph.SequenceCallGraphDocument curForm = sender as SeqEdit.SequenceCallGraph.SequenceCallGraphDocument;

            // Unsubscribes from the closed graph.
            curForm.FormClosed -= new FormClosedEventHandler(this.mSeqCallGraphDoc_FormClosed);

            // Removes it from the list.
            mSequenceCallGraphList.Remove(curForm);

            // The display name without its extension.
            String seqFileDocDisplayName = Path.GetFileNameWithoutExtension(FileHolder.DisplayName);

            // A single remaining graph gets the plain title.
            if (mSequenceCallGraphList.Count == 1)
            {
                String titleBarText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DOCUMENT_TITLE");
                // Sets the plain title.
                mSequenceCallGraphList[0].Text = titleBarText.Replace("%1", seqFileDocDisplayName);
                // Refreshes its caption.
                mSequenceCallGraphList[0].UpdateCaption();
            }
            else
            {
                // Renumbers the remaining graphs from 1.
                for (int i = 0; i < mSequenceCallGraphList.Count; i++)
                {
                    String titleBarText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DOCUMENT_TITLE");
                    // For example, after closing ":2" of three, the remaining two become ":1" and
                    // ":2".
                    titleBarText = titleBarText.Replace("%1", seqFileDocDisplayName) + ":" + MiscUtil.IntToString((i + 1), true);
                    // Sets the numbered title.
                    mSequenceCallGraphList[i].Text = titleBarText;
                    // Refreshes its caption.
                    mSequenceCallGraphList[i].UpdateCaption();
                }
            }
        }

        private void CloseAllSeqCallGraphsAttachedToThisFile()
        {
            int i;
            // The count is read before the loop, because each Close raises FormClosed, which
            // removes that document from the list.
            int countBefore = mSequenceCallGraphList.Count;

            // Closes from the end, so removals do not shift indices still to come. With 3 graphs
            // it closes index 2, then 1, then 0.
            for (i = countBefore - 1; i >= 0; i--)
            {
                try
                {
                    // The graph at index i.
                    SeqEdit.SequenceCallGraph.SequenceCallGraphDocument callGraphDoc = mSequenceCallGraphList[i];
                    // Closing raises FormClosed, which removes it from the list.
                    callGraphDoc.Close();
                }
                catch (Exception e)
                {
                    // An exception while closing one graph is shown, and the loop goes on to the
                    // rest.
                    MainForm.DisplayException(e);
                }
            }
        }

        /// <summary>
        /// Notify all SequenceHierarchy docs that this document is closing.
        /// </summary>
        private void NotifyAllSeqCallGraphsThatThisDocumentIsClosing()
        {
            //  The seq call graph docs close themselves when notified.
            foreach (Form childForm in MainForm.GetMainForm().MdiChildren)
            {
                // Only call graph documents among the MDI children are notified.
                SeqEdit.SequenceCallGraph.SequenceCallGraphDocument doc = childForm as SeqEdit.SequenceCallGraph.SequenceCallGraphDocument;
                if (doc != null)
                {
                    // Tells the graph document that this document is closing.
                    doc.NotifySequenceFileDocClosing(this);
                }
            }
        }

        public void AddSeqCallGraphDocumentToHistoryListOfLastGraphDocument(SequenceCallGraphDocument doc)
        {
            // Does nothing when this document has no graphs; otherwise the most recently created
            // graph is passed to the given document.
            if (mSequenceCallGraphList.Count > 0)
                doc.AddOurselvesToDocumentHistoryList(mSequenceCallGraphList[mSequenceCallGraphList.Count - 1]);
        }
    }

}
