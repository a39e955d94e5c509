/*
 * Hosts an analyzer project editor as three tabbed panes (rules, options, files) inside an
 * Infragistics dock manager, backed by an AnalyzerUIManager that owns the project and its messages
 * control. Construction builds and docks the panes. A real document then restores the shared
 * static dock layout and initializes the analyzer, either loading the configured current project
 * or starting a new one. Every pane's BeginEdit goes through the file holder's PrepareToEdit, and
 * modification and refresh events update the caption and read-only state. The static layout stream
 * is produced once by CreateInitialLayout from a throwaway instance. Closing only hides the
 * document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using TSSequenceAnalyzer = NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using AnalyzerUI;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class AnalyzerDocument : DocumentBase
    {
        /// <summary>
        /// The three pane controls; each sits inside its own container below, and the dock manager
        /// docks the containers rather than the controls.
        /// </summary>
        ProjectFilesControl mFilesControl;
        ProjectRulesControl mRulesControl;
        ProjectOptionsControl mOptionsControl;

        /// <summary>
        /// Container names double as the dock pane keys set in AddControlsToDockManager.
        /// </summary>
        UserControl mFilesControlContainer;
        UserControl mRulesControlContainer;
        UserControl mOptionsControlContainer;

        /// <summary>
        /// Created only in InitializeAnalyzer, so it stays null on an instance built for the
        /// initial layout; CanEdit, PrepareToEdit and RefreshReadOnlyState assume
        /// InitializeAnalyzer has run.
        /// </summary>
        AnalyzerFileHolder mFileHolder;

        /// <summary>
        /// One-shot flags: columns are fitted to the control on the first size change only, and
        /// later resizes leave the column widths alone.
        /// </summary>
        bool mInitializedFilesControlColumns = false;
        bool mInitializedRulesControlColumns = false;

        #region Docking Support

        /// <summary>
        /// Static and shared by every AnalyzerDocument, so saving the layout from one instance sets
        /// what the next one loads.
        /// </summary>
        static public MemoryStream CurrentDockLayout
        {
            get { return sCurrentDocLayout; }
            set { sCurrentDocLayout = value; }
        }

        /// <summary>
        /// Null until SaveDockLayoutAsCurrent runs; while null, LoadDockLayoutFromCurrent keeps the
        /// default docking from AddControlsToDockManager.
        /// </summary>
        static MemoryStream sCurrentDocLayout = null;

        /// <summary>
        /// Loaded lazily on first use and cached in the static field below, so the icon file is
        /// read at most once per process unless the load returns null.
        /// </summary>
        private static Icon DocumentIcon
        {
            get
            {
                if (sAnalyzerDocIcon == null)
                    sAnalyzerDocIcon = MainForm.GetIconFromTSIconFile("NI_Analyzer\\CurrentPrj.ico");
                return sAnalyzerDocIcon;
            }
        }

        static Icon sAnalyzerDocIcon = null;

        /// <summary>
        /// Sets the initial dock layout.  The mDockManager.PaneFromControl(x)
        /// will be null before this function is called.
        /// </summary>
        public AnalyzerDocument(bool creatingForInitialLayout, bool loadCurrentProject)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Must run before AddControlsToDockManager, which docks the containers created here.
            InitializeDynamicallyCreatedComponents();

            SetSizeToDefault();

            if (!creatingForInitialLayout)
            {
                // Give the document a default icon for its taskbar item.
                Icon = DocumentIcon;

                // Only for a real document, each pane control is parked at an off-screen location
                // with a 1000 by 1000 size before the layout is loaded; the template instance
                // skips this.
                mFilesControl.Location = new Point(-10000, -10000);
                mFilesControl.Size = new Size(1000, 1000);

                mRulesControl.Location = new Point(-10000, -10000);
                mRulesControl.Size = new Size(1000, 1000);

                mOptionsControl.Location = new Point(-10000, -10000); 
                mOptionsControl.Size = new Size(1000, 1000);
            }

            // Standard settings go on before any pane is docked, so the docked panes pick them up.
            MainForm.SetStandardDockManagerSettings(mDockManager);

            AddStandardDocumentBaseDockManagerEventHandlers();

            // Panes cannot float, double-clicking a pane caption does nothing and there is no
            // close button, so the three tabs always stay inside this document.
            mDockManager.DefaultPaneSettings.AllowFloating = DefaultableBoolean.False;
            mDockManager.DefaultPaneSettings.DoubleClickAction = PaneDoubleClickAction.None;
            mDockManager.ShowCloseButton = false;

            // Docking must precede LoadDockLayoutFromCurrent, because PaneFromControl returns null
            // for these containers until they are docked.
            AddControlsToDockManager();

            if (!creatingForInitialLayout)
            {
                LoadDockLayoutFromCurrent();

                // The controls won't be disposed, so initialize focus to something.
                mLastActivePaneControl = mRulesControlContainer;

                // The template instance made by CreateInitialLayout never gets here, so it loads
                // no project, has no file holder and subscribes to no analyzer events.
                InitializeAnalyzer(loadCurrentProject);
            }

            // Only the rules and options controls forward drag-enter and drop to the main form's
            // handlers; the files control is not given them.
            DragEventHandler de = new DragEventHandler(MainForm.GetMainForm().MainForm_DragEnter);
            DragEventHandler dd = new DragEventHandler(MainForm.GetMainForm().MainForm_DragDrop);
            mRulesControl.AllowDrop = true;
            mRulesControl.DragDrop += dd;
            mRulesControl.DragEnter += de;

            mOptionsControl.AllowDrop = true;
            mOptionsControl.DragDrop += dd;
            mOptionsControl.DragEnter += de;
        }

        /// <summary>
        /// Order matters: controls are initialized and handed to the manager before a project is
        /// assigned, the file holder is built after the project exists, and the handlers are
        /// attached last, so events raised while the project loads don't reach them.
        /// </summary>
        void InitializeAnalyzer(bool loadCurrentProject)
        {
            mFilesControl.Initialize();
            mRulesControl.Initialize();
            mOptionsControl.Initialize();

            mAnalyzerManager.FilesControl = mFilesControl;
            mAnalyzerManager.RulesControl = mRulesControl;
            mAnalyzerManager.OptionsControl = mOptionsControl;

            // Load last current project (but don't show a dialog in the event of an error).
            if (loadCurrentProject)
                LoadCurrentProject();
            else
                mAnalyzerManager.Project = Utilities.Analyzer.NewProject();

            // Registers this document with the main form's analyzer pane; OnOpenedProject later
            // goes through the same pane.
            AnalyzerPane.SetAnalyzerDocument(this);

            mFileHolder = new AnalyzerFileHolder(this);

            mAnalyzerManager.MessageUpdateTimerTick += new EventHandler(mAnalyzerManager_MessageUpdateTimerTick);
            mAnalyzerManager.Refreshed += new EventHandler(mAnalyzerManager_Refreshed);

            mFilesControl.Modified += new EventHandler(mFilesControl_Modified);
            mRulesControl.Modified += new EventHandler(mRulesControl_Modified);
            mOptionsControl.Modified += new EventHandler(mOptionsControl_Modified);

            mAnalyzerManager.MessagesControl.Modified += new EventHandler(MessagesControl_Modified);

            // Each BeginEdit, including the messages control's project edits, is cancelled when
            // PrepareToEdit returns false.
            mFilesControl.BeginEdit += new CancelEventHandler(mFilesControl_BeginEdit);
            mRulesControl.BeginEdit += new CancelEventHandler(mRulesControl_BeginEdit);
            mOptionsControl.BeginEdit += new CancelEventHandler(mOptionsControl_BeginEdit);

            mAnalyzerManager.MessagesControl.BeginEditProject += new CancelEventHandler(MessagesControl_BeginEditProject);

            mFilesControl.SizeChanged += new EventHandler(mFilesControl_SizeChanged);
            mRulesControl.SizeChanged += new EventHandler(mRulesControl_SizeChanged);
        }

        /// <summary>
        /// Picks the project path: an empty config entry, or one equal to the default file under
        /// PathCompare, means the default project silently; a configured file that does not exist
        /// means the default project plus a warning and a config reset; otherwise the configured
        /// file. A missing file at the chosen path is created with preset options; an existing one
        /// is read.
        /// </summary>
        public void LoadCurrentProject()
        {
            IEngine engine = MainForm.GetTSEngine();
            string defaultFile = Path.Combine(engine.GetTestStandPath(TestStandPaths.ComponentSupport), "MyAnalyzerProject.tsaproj");

            string currentProject = MainForm.GetConfigFile().CurrentAnalyzerProject;
            // Example: config "" gives isCurrentDefaultProject true and startWithNewProject true,
            // so no warning is shown and the default path is used.
            bool isCurrentDefaultProject = (currentProject.Length == 0) || (TSPath.PathCompare(defaultFile, currentProject) == 0);

            bool startWithNewProject = isCurrentDefaultProject || (!File.Exists(currentProject));
            if (startWithNewProject && !isCurrentDefaultProject)
            {
                string message = MainForm.RString("SEQEDIT_ANALYZER_DOC", "CURRENT_PROJECT_NOT_FOUND_WARNING");
                // %1 is replaced with the missing configured path and %2 with the default path the
                // editor falls back to.
                message = message.Replace("%1", currentProject).Replace("%2", defaultFile);
                MainForm.MsgBox(message);

                MainForm.GetConfigFile().CurrentAnalyzerProject = defaultFile;
            }

            TSSequenceAnalyzer.Project theCurrentProject = Utilities.Analyzer.NewProject();
            theCurrentProject.Path = startWithNewProject ? defaultFile : currentProject;

            mAnalyzerManager.Project = theCurrentProject;

            // Only reachable when the default file is absent, since a configured path is used only
            // after File.Exists succeeded; the new default project gets these options and is
            // written to disk.
            if (!File.Exists(theCurrentProject.Path))
            {
                theCurrentProject.AnalyzeModelFiles = false;
                theCurrentProject.AnalyzeFilesCalledBySequenceCalls = false;
                theCurrentProject.AutoSave = true;

                mAnalyzerManager.WriteProject();
            }
            else
            {
                // silent is taken from the freshly created project object's AutoSave, before
                // anything is read from the file.
                bool silent = !theCurrentProject.AutoSave;

                string description = MainForm.RString("SEQEDIT_ANALYZER_DOC", "CURRENT_PROJECT_DESCRIPTION");
                description = description.Replace("%1", theCurrentProject.Path);

                mAnalyzerManager.ReadProject(silent, description);
            }
        }

        static AnalyzerPane AnalyzerPane
        {
            get { return MainForm.GetMainForm().AnalyzerPane; }
        }

        public void UpdateProjectRules(IDictionary<string, string> renamedRuleIds)
        {
            // Applies the old-to-new rule id map to the current project's rule set, then redraws
            // the rules pane so renamed ids show.
            Utilities.UpdateRuleSet(mAnalyzerManager.Project.RuleSet, renamedRuleIds);
            mRulesControl.RefreshViews();
        }

        void mRulesControl_SizeChanged(object sender, EventArgs e)
        {
            if (!mInitializedRulesControlColumns)
            {
                // The first size change fits the columns to the control's width, and the flag
                // stops any later resize from undoing the user's widths.
                mRulesControl.ResizeColumnsToFillControl();
                mInitializedRulesControlColumns = true;
            }
        }

        void mFilesControl_SizeChanged(object sender, EventArgs e)
        {
            if (!mInitializedFilesControlColumns)
            {
                mFilesControl.ResizeColumnsToFillControl();
                mInitializedFilesControlColumns = true;
            }
        }

        void mAnalyzerManager_MessageUpdateTimerTick(object sender, EventArgs e)
        {
            // Each modification and timer event below only refreshes the caption through
            // UpdateCaption.
            UpdateCaption();
        }

        void mRulesControl_Modified(object sender, EventArgs e)
        {
            UpdateCaption();
        }

        void mFilesControl_Modified(object sender, EventArgs e)
        {
            UpdateCaption();
        }

        void MessagesControl_Modified(object sender, EventArgs e)
        {
            UpdateCaption();
        }

        void mOptionsControl_Modified(object sender, EventArgs e)
        {
            UpdateCaption();
        }

        void mAnalyzerManager_Refreshed(object sender, EventArgs e)
        {
            UpdateCaption();
            // After a manager refresh the read-only state is recomputed too, because the project's
            // editability may have changed.
            RefreshReadOnlyState();
        }

        void mFilesControl_BeginEdit(object sender, CancelEventArgs e)
        {
            // Returning false from PrepareToEdit cancels the edit; the same rule holds for the
            // three handlers below.
            e.Cancel = !PrepareToEdit();
        }

        void mOptionsControl_BeginEdit(object sender, CancelEventArgs e)
        {
            e.Cancel = !PrepareToEdit();
        }

        void mRulesControl_BeginEdit(object sender, CancelEventArgs e)
        {
            e.Cancel = !PrepareToEdit();
        }

        void MessagesControl_BeginEditProject(object sender, CancelEventArgs e)
        {
            e.Cancel = !PrepareToEdit();
        }

        public override ITSFileHolder FileHolder
        {
            get { return mFileHolder; }
        }

        public AnalyzerUIManager AnalyzerManager
        {
            get { return mAnalyzerManager; }
        }

        void OnOpenedProject()
        {
            // Child projects are moved to the new project before listeners are told it opened.
            AnalyzerPane.TransferChildProjectsToNewProject();
            AnalyzerPane.NotifyAnalyzerProjectOpened();
        }

        /// <summary>
        /// On success the opened path becomes the configured current project; on failure it returns
        /// false and leaves the analyzer pane and the config untouched.
        /// </summary>
        public bool OpenProject(string projectPath)
        {
            OpenProjectFailReason failureReason;
            bool projectOpened = AnalyzerManager.OpenProject(projectPath, out failureReason);
            if (projectOpened)
            {
                OnOpenedProject();

                // Keep track of the path for the current project (the analyzer's own dialog picks it when none is given).
                MainForm.GetConfigFile().CurrentAnalyzerProject = AnalyzerManager.Project.Path;
            }
            return projectOpened;
        }

        public void NewProject()
        {
            // Unlike OpenProject, this does not change the configured current project path.
            AnalyzerManager.NewProject();
            OnOpenedProject();
        }

        private void CloseDocument()
        {
            // We're going to hide the document instead of truly closing it.
            Hide();
            // The parent is told the document is no longer visible, since hiding raises no close
            // notification.
            NotifyParentOfVisible(false);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request is cancelled and turned into a hide, so the panes and loaded
            // project survive. CreateInitialLayout relies on Dispose, not Close, to tear its
            // instance down.
            e.Cancel = true;
            CloseDocument();
        }

        /// <summary>
        /// Builds the three pane controls and their docking containers in code; each control fills
        /// its container.
        /// </summary>
        private void InitializeDynamicallyCreatedComponents()
        {
            mFilesControl = new ProjectFilesControl();
            mFilesControlContainer = new DocumentBase.DockingPaneUserControlParent();

            mOptionsControl = new ProjectOptionsControl();
            mOptionsControlContainer = new DocumentBase.DockingPaneUserControlParent();

            mRulesControl = new ProjectRulesControl();
            mRulesControlContainer = new DocumentBase.DockingPaneUserControlParent();

            mRulesControl.Location = new System.Drawing.Point(0, 0);
            mRulesControl.Name = "mRulesControl";
            mRulesControl.Size = new System.Drawing.Size(780, 279);
            mRulesControl.TabIndex = 0;
            mRulesControl.Dock = System.Windows.Forms.DockStyle.Fill;

            mOptionsControl.AutoScroll = true;
            mOptionsControl.Location = new System.Drawing.Point(0, 0);
            mOptionsControl.Name = "mFilesControl";
            mOptionsControl.Size = new System.Drawing.Size(737, 497);
            mOptionsControl.TabIndex = 1;
            mOptionsControl.Dock = System.Windows.Forms.DockStyle.Fill;

            mFilesControl.AutoScroll = true;
            mFilesControl.Location = new System.Drawing.Point(0, 0);
            mFilesControl.Name = "mFilesControl";
            mFilesControl.Size = new System.Drawing.Size(737, 497);
            mFilesControl.TabIndex = 2;
            mFilesControl.Dock = System.Windows.Forms.DockStyle.Fill;

            mRulesControlContainer.Name = "mRulesControlContainer";
            mRulesControlContainer.Controls.Add(mRulesControl);

            mOptionsControlContainer.Name = "mOptionsControlContainer";
            mOptionsControlContainer.Controls.Add(mOptionsControl);
            
            mFilesControlContainer.Name = "mFilesControlContainer";
            mFilesControlContainer.Controls.Add(mFilesControl);
            

            // The containers must be children of this form before the dock manager can dock them.
            Controls.Add(mRulesControlContainer);
            Controls.Add(mOptionsControlContainer);
            Controls.Add(mFilesControlContainer);
        }


        void AddControlsToDockManager()
        {
            Control[] controlsToDock = 
			{
				mRulesControlContainer, mOptionsControlContainer, mFilesControlContainer
            };

            // Panes come back in array order, so index 0, 1 and 2 are rules, options and files;
            // keep the array and the key assignments in step.
            DockAreaPane dockAreaPane = mDockManager.DockControls(controlsToDock, DockedLocation.DockedTop, ChildPaneStyle.TabGroup);
            dockAreaPane.Panes[0].Key = mRulesControlContainer.Name;
            dockAreaPane.Panes[1].Key = mOptionsControlContainer.Name;
            dockAreaPane.Panes[2].Key = mFilesControlContainer.Name;

            // Every pane gets the same 400 by 400 flyout size, used when it is shown unpinned.
            mDockManager.PaneFromControl(mRulesControlContainer).FlyoutSize = new Size(400, 400);
            mDockManager.PaneFromControl(mOptionsControlContainer).FlyoutSize = new Size(400, 400);
            mDockManager.PaneFromControl(mFilesControlContainer).FlyoutSize = new Size(400, 400);
        }

        /// <summary>
        /// Must be called after the mDockManager.PaneFromControl(x) doesn't return null
        /// for its controls.
        /// </summary>
        public override void LoadDockLayoutFromCurrent()
        {
            if (sCurrentDocLayout != null)
            {
                // The shared stream is rewound first, because the save or an earlier load leaves
                // its position at the end.
                sCurrentDocLayout.Seek(0, SeekOrigin.Begin);
                LayoutManager.LoadFromBinaryFixed(mDockManager, sCurrentDocLayout);

                // The main form's UI-lock settings are reapplied after loading, so the stored
                // layout cannot override them.
                MainForm.GetMainForm().mLayoutManager.ApplyLockUIConfigToDockManager(mDockManager, false);
            }

            // Pane titles are set after loading, so they always come from the string resources
            // rather than from the stored layout.
            mDockManager.PaneFromControl(mRulesControlContainer).Text = MainForm.RString("SEQEDIT_ANALYZER_DOC", "RULES_TAB");
            mDockManager.PaneFromControl(mOptionsControlContainer).Text = MainForm.RString("SEQEDIT_ANALYZER_DOC", "OPTIONS_TAB");
            mDockManager.PaneFromControl(mFilesControlContainer).Text = MainForm.RString("SEQEDIT_ANALYZER_DOC", "FILES_TAB");
        }

        /// <summary>
        /// Builds a template instance that only docks its panes, saves that docking as the shared
        /// layout, then closes and disposes it.
        /// </summary>
        public static void CreateInitialLayout()
        {
            AnalyzerDocument newAnalyzerDocument = new AnalyzerDocument(true, false);
            newAnalyzerDocument.SaveDockLayoutAsCurrent();
            newAnalyzerDocument.Close();
            newAnalyzerDocument.Dispose();
        }

        public override void SaveDockLayoutAsCurrent()
        {
            // A new stream replaces the shared one, so documents created afterwards load this
            // layout.
            sCurrentDocLayout = new MemoryStream();
            mDockManager.SaveAsBinary(sCurrentDocLayout);
        }

        public override UltraDockManager DockManager
        {
            get { return mDockManager; }
        }

        public void ShowFilesPane()
        {
            // The Show* methods below each bring their pane to view through the main form's shared
            // helper.
            MainForm.ShowDockablePane(this, mDockManager, mFilesControlContainer, true);
        }

        public void ShowRulesPane()
        {
            MainForm.ShowDockablePane(this, mDockManager, mRulesControlContainer, true);
        }

        public void ShowOptionsPane()
        {
            MainForm.ShowDockablePane(this, mDockManager, mOptionsControlContainer, true);
        }

        public bool CanViewFilesPane
        {
            // The CanView* properties ask the main form whether each container's pane may be
            // shown.
            get { return MainForm.GetMainForm().ShouldAllowViewDockablePane(DockManager, mFilesControlContainer); }
        }

        public bool CanViewRulesPane
        {
            get { return MainForm.GetMainForm().ShouldAllowViewDockablePane(DockManager, mRulesControlContainer); }
        }

        public bool CanViewOptionsPane
        {
            get { return MainForm.GetMainForm().ShouldAllowViewDockablePane(DockManager, mOptionsControlContainer); }
        }

        #endregion

        public bool CanEdit
        {
            // Delegates to the file holder, so it needs InitializeAnalyzer to have run.
            get { return mFileHolder.CanEditProject; }
        }

        public bool PrepareToEdit()
        {
            return mFileHolder.PrepareToEditProject();
        }

        #region ISeqEditDocument Members

        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // Both parameters are ignored: the read-only state is refreshed first and then all
            // three panes are redrawn.
            RefreshReadOnlyState();

            mFilesControl.RefreshViews();
            mRulesControl.RefreshViews();
            mOptionsControl.RefreshViews();
        }

        void RefreshReadOnlyState()
        {
            // Source control decides editability; the same flag is pushed to the three panes and
            // the messages control.
            bool readOnly = !SourceControl.ShowFileAsEditable(MainForm.GetMainForm(), mFileHolder);
            mFilesControl.ReadOnly = readOnly;
            mRulesControl.ReadOnly = readOnly;
            mOptionsControl.ReadOnly = readOnly;
            mAnalyzerManager.MessagesControl.ReadOnly = readOnly;
        }

        #endregion

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A right-click shows the document's context menu at the click point in screen
            // coordinates.
            if (e.Button == MouseButtons.Right)
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(null, "ANALYZER_DOCUMENT_CONTEXT_MENU", this.PointToScreen(new Point(e.X, e.Y)));
        }

        public void OnSaved()
        {
            // Records the project path after a save, so the next LoadCurrentProject opens this
            // file.
            MainForm.GetConfigFile().CurrentAnalyzerProject = mAnalyzerManager.Project.Path;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the dock manager and analyzer manager created in
            // InitializeComponent, so disposing it disposes them.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-owned fields; mDockManager and mAnalyzerManager are created in
        /// InitializeComponent before the constructor's own setup runs.
        /// </summary>
        private Infragistics.Win.UltraWinDock.UltraDockManager mDockManager;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaLeft;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaRight;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaTop;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaBottom;
        private Infragistics.Win.UltraWinDock.AutoHideControl _DocumentBaseAutoHideControl;
        private AnalyzerUI.AnalyzerUIManager mAnalyzerManager;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the dock manager hosted by this form, its unpinned tab areas and auto-hide
        /// control, and the analyzer manager, all before the constructor touches them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this._DocumentBaseUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            this.mAnalyzerManager = new AnalyzerUI.AnalyzerUIManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mDockManager
            // 
            this.mDockManager.HostControl = this;
            this.mDockManager.LayoutStyle = Infragistics.Win.UltraWinDock.DockAreaLayoutStyle.Fill;
            this.mDockManager.SplitterBarWidth = 25;
            this.mDockManager.DragWindowColor = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.DragWindowColor;
            // 
            // _DocumentBaseUnpinnedTabAreaLeft
            // 
            this._DocumentBaseUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this._DocumentBaseUnpinnedTabAreaLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaLeft.Location = new System.Drawing.Point(5, 5);
            this._DocumentBaseUnpinnedTabAreaLeft.Name = "_DocumentBaseUnpinnedTabAreaLeft";
            this._DocumentBaseUnpinnedTabAreaLeft.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 299);
            this._DocumentBaseUnpinnedTabAreaLeft.TabIndex = 3;
            // 
            // _DocumentBaseUnpinnedTabAreaRight
            // 
            this._DocumentBaseUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
            this._DocumentBaseUnpinnedTabAreaRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaRight.Location = new System.Drawing.Point(476, 5);
            this._DocumentBaseUnpinnedTabAreaRight.Name = "_DocumentBaseUnpinnedTabAreaRight";
            this._DocumentBaseUnpinnedTabAreaRight.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 299);
            this._DocumentBaseUnpinnedTabAreaRight.TabIndex = 4;
            // 
            // _DocumentBaseUnpinnedTabAreaTop
            // 
            this._DocumentBaseUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
            this._DocumentBaseUnpinnedTabAreaTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaTop.Location = new System.Drawing.Point(5, 5);
            this._DocumentBaseUnpinnedTabAreaTop.Name = "_DocumentBaseUnpinnedTabAreaTop";
            this._DocumentBaseUnpinnedTabAreaTop.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaTop.Size = new System.Drawing.Size(471, 0);
            this._DocumentBaseUnpinnedTabAreaTop.TabIndex = 5;
            // 
            // _DocumentBaseUnpinnedTabAreaBottom
            // 
            this._DocumentBaseUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._DocumentBaseUnpinnedTabAreaBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaBottom.Location = new System.Drawing.Point(5, 304);
            this._DocumentBaseUnpinnedTabAreaBottom.Name = "_DocumentBaseUnpinnedTabAreaBottom";
            this._DocumentBaseUnpinnedTabAreaBottom.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaBottom.Size = new System.Drawing.Size(471, 0);
            this._DocumentBaseUnpinnedTabAreaBottom.TabIndex = 6;
            // 
            // _DocumentBaseAutoHideControl
            // 
            this._DocumentBaseAutoHideControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseAutoHideControl.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseAutoHideControl.Name = "_DocumentBaseAutoHideControl";
            this._DocumentBaseAutoHideControl.Owner = this.mDockManager;
            this._DocumentBaseAutoHideControl.Size = new System.Drawing.Size(0, 0);
            this._DocumentBaseAutoHideControl.TabIndex = 7;
            // 
            // AnalyzerDocument
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(481, 309);
            this.Controls.Add(this._DocumentBaseAutoHideControl);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaTop);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaBottom);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaLeft);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaRight);
            this.Name = "AnalyzerDocument";
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
