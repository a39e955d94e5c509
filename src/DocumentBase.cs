/*
 * Base form for the sequence editor's MDI document windows. Saving, captions, type updates and
 * dock layout are routed through the virtual FileHolder and DockManager, which derived classes
 * override; the defaults return null or do nothing. Dock events from the dock manager either save
 * the layout (state changes are deferred through BeginInvoke behind a static guard, layout changes
 * are handled at once) and, in tabbed MDI mode, copy it to other open children of the same runtime
 * type. Each document keeps back and forward view-history lists with the newest entry at index 0.
 * Navigating pops from one list and pushes the current state onto the other, inside a
 * ViewHistoryListUpdateSuppressor. Visibility changes reach MainForm through
 * NotifyParentOfVisible, which passes on only real changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

using Infragistics;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;

namespace SeqEdit
{
	/// <summary>
	/// Implements ITSDocument for one MDI child window and owns its history lists, its dock-handler
	/// registration and the visibility state last reported to the parent.
	/// </summary>
	public class DocumentBase : System.Windows.Forms.Form, ITSDocument
    { 
        /// <summary>
        /// Cap on the combined size of the back and forward lists, not on each list separately;
        /// AddEntryToViewHistoryList trims to it.
        /// </summary>
        private const int MAX_TOTAL_HISTORY_LIST_SIZE = 100;
        /// <summary>
        /// Set and restored by ViewHistoryListUpdateSuppressor, which sets it to true only when
        /// asked and puts back the earlier value on Dispose.
        /// </summary>
        public bool mSuppressViewHistoryListUpdate;
        /// <summary>
        /// Same save-and-restore pattern as mSuppressViewHistoryListUpdate, for the forward-list
        /// flag.
        /// </summary>
        public bool mSuppressViewHistoryForwardListClear;
        /// <summary>
        /// Filled by ComputeTruncatedCaption; when null or empty, GetTruncatedCaption falls back to
        /// cutting this.Text.
        /// </summary>
        protected string mTruncatedCaption;
        protected const int cTruncateCaptionMaxNumCharacters = 35;
        /// <summary>
        /// True only while base.WndProc handles WM_MDIACTIVATE, so DockManager_PaneActivate can
        /// ignore pane activations raised by MDI activation.
        /// </summary>
        private bool mInsideWM_MDIACTIVATE;
        /// <summary>
        /// Pane control to reactivate when the document is activated; updated by user pane
        /// activations and by MakeSureAPaneIsActive.
        /// </summary>
        public Control mLastActivePaneControl;
        /// <summary>
        /// Index 0 holds the entry the next forward navigation goes to.
        /// </summary>
        private List<IHistoryListEntry> mViewHistoryForwardList = new List<IHistoryListEntry>();
        /// <summary>
        /// Index 0 holds the entry the next backward navigation goes to.
        /// </summary>
        private List<IHistoryListEntry> mViewHistoryBackList = new List<IHistoryListEntry>();
        private string mToolTipText = String.Empty;

        /// <summary>
        /// Creates the handler holder here, but it reads DockManager only when handlers are added
        /// or removed, so derived classes may build their dock manager after this constructor runs.
        /// </summary>
        public DocumentBase()
		{
			InitializeComponent();
			
			// Document windows are not tab stops
			this.TabStop = false;

			//TST-15786
			this.Padding = new Padding(5);
			this.AllowDrop = true;

			// Move only repaints scroll bars in non-tabbed MDI mode; drag events are passed to the
			// main form so dropping onto a document acts like dropping onto the application.
			this.Move += new EventHandler(DocumentBase_Move);
			this.FormClosed += new FormClosedEventHandler(DocumentBase_FormClosed);
			this.DragEnter += new DragEventHandler(DocumentBase_DragEnter);
			this.DragDrop += new DragEventHandler(DocumentBase_DragDrop);
            mDockManagerEventHandlers = new DockManagerEventHandlers(this);
        }

        /// <summary>
        /// The steps run in a fixed order: hide, suspend layout, tell the parent, then detach.
        /// NotifyParentOfVisible does nothing once MdiParent is null, so it has to run before
        /// MdiParent is cleared.
        /// </summary>
        private void DocumentBase_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clean up resources the application has held on to, then clean up the .NET runtime.
            // This must be done in the Form closed event because MDI Parent's are no longer accessible in the Form Disposed event.
            MainForm.DoDeferredGC(true);
            
            // hide the window to prevent the user from seeing it exit - this prevents
            // odd though undamaging painting from occurring
            // (if we don't hide it, the window will be painted differently selected than it should be),
            // especially when switching views between Page Layout and Tabbed MDI modeoccurring)
			this.Hide();

			// Prevent method to set current style from being called from:
            //      TabStripZOrderChanged (ultraTabPageControl event) 
            //      DocumentBase_VisibleChanged.
			this.SuspendLayout();

			// Mono does not raise VisibleChanged for the Hide of a closing MDI child: the parent is told of the close here.
			NotifyParentOfVisible(false);
            
			// This prevents crash related to IsMdiChild on a de-allocated object.
			this.MdiParent = null;
        }

        /// <summary>
        /// Sizes the window relative to the main form's MDI client area; for example, a 1000x600
        /// client gives an 800x400 document.
        /// </summary>
        protected void SetSizeToDefault()
        {
            this.Size = new Size(MainForm.GetMainForm().mMdiClient.Width*4/5, MainForm.GetMainForm().mMdiClient.Height*2/3);
        }

        /// <summary>
        /// In cascaded (non-tabbed) MDI mode, moving a child can leave the MDI client's scroll bars
        /// stale. Only two strips along the right and bottom edges of the client are invalidated,
        /// and Update then repaints them at once.
        /// </summary>
        private void DocumentBase_Move(object sender, System.EventArgs e)
        {
            if (this.MdiParent != null && !((MainForm)MdiParent).mTabbedMdiManager.Enabled)
            {
                // Redraw the scroll bars alone.
                MdiClient mdiClient = ((MainForm)MdiParent).mMdiClient;

                // Strip as wide as a system vertical scroll bar along the client's right edge, in
                // the parent's coordinates (the client's Location).
                Rectangle verticalScrollBarRegion = new Rectangle(mdiClient.Location.X + mdiClient.Width -
                    SystemInformation.VerticalScrollBarWidth, mdiClient.Location.Y, SystemInformation.VerticalScrollBarWidth,
                    mdiClient.Height);
                // Strip as high as a system horizontal scroll bar along the client's bottom edge.
                Rectangle horizontalScrollBarRegion = new Rectangle(mdiClient.Location.X, mdiClient.Location.Y + mdiClient.Height -
                    SystemInformation.HorizontalScrollBarHeight, mdiClient.Width, SystemInformation.HorizontalScrollBarHeight);
                this.MdiParent.Invalidate(verticalScrollBarRegion, true);
                this.MdiParent.Invalidate(horizontalScrollBarRegion, true);
                this.MdiParent.Update();
            }
        }
        /// <summary>
        /// Null unless a derived document supports step selection; RefreshForFileUnlock passes this
        /// value to RefreshViews.
        /// </summary>
        public virtual IDocumentStepSelectionManager StepSelectionManager
		{
			get {return null;}
		}

		// Virtuals and Public Methods
		public virtual bool CanDoFind
        {
            get { return false; }
        }

		public virtual String ToolTipText
		{
			get {return mToolTipText;}
			set {mToolTipText = value;}
		}


        /// <summary>
        /// This function gets the truncated caption.
        /// </summary>
        public bool GetTruncatedCaption(out string truncatedCaption)
        {
            truncatedCaption = mTruncatedCaption;
            if (string.IsNullOrEmpty(truncatedCaption) && this.Text.Length > cTruncateCaptionMaxNumCharacters)
            {
                truncatedCaption = this.Text.Substring(0, cTruncateCaptionMaxNumCharacters);
                truncatedCaption += "...";
            }
            return !string.IsNullOrEmpty(truncatedCaption) && this.Text != truncatedCaption;
        }

        /// <summary>
        /// Null when the document has no FileHolder, as with FilePath below; callers must handle
        /// null.
        /// </summary>
        public PropertyObjectFile PropertyObjectFile
        {
            get
            {
                if (FileHolder != null)
                    return FileHolder.FileObject;
                else
                    return null;
            }
        }
        public string FilePath
        {
            get 
            {
                if (FileHolder != null)
                    return FileHolder.FilePath;
                else
                    return null;
            }
        }
        /// <summary>
        /// Save and SaveAs, with their Can checks, forward to FileHolder and do nothing when there
        /// is none.
        /// </summary>
        public virtual bool CanSave
        {
            get
            {
                return FileHolder != null && FileHolder.CanSave();
            }
        }
        public virtual void Save()
        {
            if (FileHolder != null)
                FileHolder.Save();
        }
        public virtual bool CanSaveAs
        {
            get
            {
                return FileHolder != null && FileHolder.CanSaveAs();
            }
        }
        public virtual void SaveAs()
        {
            if (FileHolder != null)
                FileHolder.SaveAs();
        }
        /// <summary>
        /// Derived documents that edit a file override this; most of the file-related members here
        /// depend on it being non-null.
        /// </summary>
        public virtual ITSFileHolder FileHolder
        {
            get { return null; }
        }

        /// <summary>
        /// Default is a list with the single FileHolder, or an empty list; documents holding
        /// several files can override it so UpdateForChangedType reaches every file.
        /// </summary>
        public virtual List<ITSFileHolder> AllFileHolders
        {
            get 
            {
                List<ITSFileHolder> fileHolders = new List<ITSFileHolder>();
                if (FileHolder != null)
                    fileHolders.Add(FileHolder);

                return fileHolders;
            }
        }
        public virtual void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
        }
        public virtual void UpdateForTypeAddedOrRemoved(bool added, PropertyObject type, PropertyObjectFile file)
        {
        }
        /// <summary>
        /// Matches by type name: each held file whose TypeUsageList already lists a type with that
        /// name gets the changed type added again and is marked modified. Files that do not use the
        /// name are left alone.
        /// </summary>
        public virtual void UpdateForChangedType(PropertyObject type)
        {
            string typeName = type.Name;
            foreach (ITSFileHolder fileHolder in AllFileHolders)
            {
                if (fileHolder.FileObject != null
                    && fileHolder.FileObject.TypeUsageList.GetTypeIndex(typeName) >= 0)
                {
                    fileHolder.FileObject.TypeUsageList.AddUsedTypes(type);
                    fileHolder.MarkAsModified();
                }
            }
        }


        public virtual void OnPathChangedBySaveAs(string originalPath)
        {
            // Default implementation does nothing.
        }

        /// <summary>
        /// Refreshes every view with ClearStepSelection, passing StepSelectionManager as the object
        /// to exclude from the refresh.
        /// </summary>
        public void RefreshForFileUnlock()
        {
            RefreshViews(StepSelectionManager, RefreshInfoFlags.ClearStepSelection);
        }

        /// <summary>
        /// Null by default; the dock-related methods below dereference it, so they are meant for
        /// documents that override this.
        /// </summary>
        public virtual UltraDockManager DockManager
        {
            get { return null; }
        }

        public virtual void SaveDockLayoutAsCurrent()
        {
        }

        public virtual void LoadDockLayoutFromCurrent()
        {
        }

        /// <summary>
        /// Static, so the guard is shared by every document: while one document is propagating a
        /// dock change, dock events from other same-type documents do not start another pass.
        /// </summary>
        static private bool sInsideDockStateChanged = false;
        static private bool sInsideDockLayoutChanged = false;

        /// <summary>
        /// Copies pane state from another document's dock manager. For each control pane found here
        /// by the same key, it walks up both parent chains together, stopping at whichever ends
        /// first. Sizes go through MiscUtil.GetProportionalSize, scaled from the source host size
        /// to this form's Size, and are applied only when it returns true. Closed is always copied,
        /// but Pinned only for open panes. If a pane becomes unpinned while a flyout is showing,
        /// the flyout is closed.
        /// </summary>
        public void UpdateForDockStateChange(UltraDockManager sourceDockManager)
        {
            // Set the dock layout of this window to match that of source DockManager.
            DockManager.SuspendLayout();
            using (DockableControlPaneEnumerator paneEnum = sourceDockManager.ControlPanes.GetEnumerator())
                while (paneEnum.MoveNext())
                {
                    DockableControlPane paneToCopy = paneEnum.Current;
                    DockablePaneBase thisPane = DockManager.PaneFromKey(paneToCopy.Key);
                    DockablePaneBase sourcePane = paneToCopy;
                    while (thisPane != null && sourcePane != null)
                    {
                        Size newSize;
                        if (MiscUtil.GetProportionalSize(sourcePane.Manager.HostControl.Size, sourcePane.Size, Size, out newSize))
                            thisPane.Size = newSize;
                        if (thisPane is DockableControlPane && sourcePane is DockableControlPane)
                        {
                            DockableControlPane pane = thisPane as DockableControlPane;
                            DockableControlPane sourcePaneAsDockableControlPane = sourcePane as DockableControlPane;
                            if (pane.Closed != sourcePaneAsDockableControlPane.Closed)
                                pane.Closed = sourcePaneAsDockableControlPane.Closed;
                            if (!pane.Closed && pane.Pinned != sourcePaneAsDockableControlPane.Pinned)
                            {
                                pane.Pinned = sourcePaneAsDockableControlPane.Pinned;
                                if (!pane.Pinned && DockManager.FlyoutPane != null)
                                    DockManager.FlyIn(false);
                            }
                        }
                        thisPane = thisPane.Parent;
                        sourcePane = sourcePane.Parent;
                    }
                }
            DockManager.ResumeLayout();
        }

        /// <summary>
        /// Collapses a burst of dock events into one deferred pass. The first event sets the static
        /// flag and posts DeferredDockStateChange; later events are ignored until
        /// DeferredEndDockStateChange clears the flag.
        /// </summary>
        protected void OnDockStateChanged()
        {
            if (!sInsideDockStateChanged)
            {
                sInsideDockStateChanged = true;
                // Defer event until all state has been changed.
                BeginInvoke(new EventHandler(DeferredDockStateChange));
            }
        }

        /// <summary>
        /// Runs after the dock manager's own changes are done. It saves this layout and, in tabbed
        /// MDI mode, pushes it to other children of the exact same runtime type, then reactivates
        /// this window. Painting stays disabled across a second BeginInvoke, so the end step runs
        /// after any messages those updates queued.
        /// </summary>
        private void DeferredDockStateChange(Object sender, EventArgs e)
        {
            // Prevent windows space from being re-calculated each time a form opens or closes.
            MainForm.DisablePainting disablePainting = new MainForm.DisablePainting();
            SaveDockLayoutAsCurrent();
            if (MainForm.GetMainForm().UseTabbedMDIMode)
            {
                // Update all documents of the same type
                foreach (Form childDoc in MainForm.GetMainForm().MdiChildren)
                {
                    if (childDoc != this && childDoc.GetType() == this.GetType())
                    {
                        (childDoc as DocumentBase).UpdateForDockStateChange(DockManager);
                    }
                }

                this.Activate();
            }
            // Hands the DisablePainting object to the end step, which disposes it and then clears
            // the guard.
            this.BeginInvoke(new EndDockStateChangeDelegate(DeferredEndDockStateChange), disablePainting);
        }

        protected delegate void EndDockStateChangeDelegate(MainForm.DisablePainting disablePainting);
        protected void DeferredEndDockStateChange(MainForm.DisablePainting disablePainting)
        {
            disablePainting.Dispose();
            sInsideDockStateChanged = false;
        }

        /// <summary>
        /// Unlike OnDockStateChanged, this runs at once. Other same-type documents reload the saved
        /// current layout instead of copying pane state from this manager. The static flag blocks
        /// re-entry while they reload.
        /// </summary>
        protected void OnDockLayoutChanged()
        {
            if (!sInsideDockLayoutChanged)
            {
                sInsideDockLayoutChanged = true;
                using (new MainForm.DisablePainting())
                {
                    SaveDockLayoutAsCurrent();
                    if (MainForm.GetMainForm().UseTabbedMDIMode)
                    {
                        foreach (Form childDoc in MainForm.GetMainForm().MdiChildren)
                        {
                            if (childDoc != this && childDoc.GetType() == this.GetType())
                            {
                                (childDoc as DocumentBase).LoadDockLayoutFromCurrent();
                            }
                        }
                        this.Activate();
                    }
                }
                sInsideDockLayoutChanged = false;
            }
        }

        /// <summary>
        /// Makes every open document reload the saved current layout, whatever its type.
        /// </summary>
        static public void LoadDockLayoutsForAllDocs()
        {
            foreach (Form form in MainForm.GetMainForm().MdiChildren)
            {
                if (form is DocumentBase)
                {
                    (form as DocumentBase).LoadDockLayoutFromCurrent();
                }
            }
        }

        /// <summary>
        /// Must be called after the derived class's DockManager exists; removal must happen while
        /// DockManager still returns the same instance, because both read it at call time.
        /// </summary>
        protected void AddStandardDocumentBaseDockManagerEventHandlers()
        {
            mDockManagerEventHandlers.AddStandardBaseHandlers();
        }
        
        protected void RemoveStandardDocumentBaseDockManagerEventHandlers()
        {
            mDockManagerEventHandlers.RemoveStandardBaseHandlers();
        }
        
        /// <summary>
        /// Reacts to only two property changes. If the active pane changed to a pane that is
        /// closed, the form's ActiveControl is cleared. If a pane became unpinned, ActiveControl is
        /// cleared and the flyout is closed. In both cases a deferred dock-state propagation is
        /// queued; other property changes are ignored.
        /// </summary>
        private void DockManager_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
		{
            Infragistics.Shared.PropChangeInfo propInfo;

            if ((propInfo = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.ActivePane)) != null)
            {
                if (propInfo.Source is DockableControlPane && (propInfo.Source as DockableControlPane).Closed)
                {
                    // This happens when the last visible dockable pane is closed.  To prevent windows from
                    // reusing the no-longer-visible control, clear the active control.
                    this.ActiveControl = null;
                }
                OnDockStateChanged();
            }
            else if ((propInfo = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.Pinned)) != null)
            {
                if (propInfo.Source is DockableControlPane && !(propInfo.Source as DockableControlPane).Pinned)
                {
                    this.ActiveControl = null;
                    DockManager.FlyIn();
                }
                OnDockStateChanged();
            }
        }

		/// <summary>
		/// Docking a pane somewhere else changes the layout, so every same-type document reloads
		/// it.
		/// </summary>
		protected void DockManager_AfterDockChange(object sender, PaneEventArgs e)
		{
            OnDockLayoutChanged();
        }

        /// <summary>
        /// A splitter drag only resizes panes, so it goes through the deferred state copy.
        /// </summary>
        protected void DockManager_AfterSplitterDrag(object sender, PanesEventArgs e)
        {
            OnDockStateChanged();
        }

        /// <summary>
        /// Records the pane only for activations made by the user. Those raised by MDI activation
        /// or by layout propagation are skipped, so they cannot overwrite mLastActivePaneControl or
        /// save a layout mid-change.
        /// </summary>
        protected void DockManager_PaneActivate(object sender, ControlPaneEventArgs e)
        {
            if (!mInsideWM_MDIACTIVATE && !sInsideDockStateChanged && !sInsideDockLayoutChanged)
            {
                mLastActivePaneControl = e.Pane.Control;
                SaveDockLayoutAsCurrent();
            }
        }

        /// <summary>
        /// Requires a non-null FileHolder. Keeps the first 35 characters of the short caption, adds
        /// "...", then appends the file-state suffix. Example: a 50-character caption becomes 35
        /// characters + "..." + state.
        /// </summary>
        protected void ComputeTruncatedCaption()
        {
            mTruncatedCaption = FileHolder.GetCaption(false);
            if (mTruncatedCaption.Length > cTruncateCaptionMaxNumCharacters)
            {
                mTruncatedCaption = mTruncatedCaption.Substring(0, cTruncateCaptionMaxNumCharacters);
                mTruncatedCaption += "...";
            }
            mTruncatedCaption += FileHolder.GetCaptionFileState();
        }

        /// <summary>
        /// With a FileHolder that has a path, this sets Text to the long caption and refreshes the
        /// truncated caption. The tooltip is the caption, then the non-user-modification note when
        /// the file changed without user edits, then the path when it is non-empty. Without a
        /// FileHolder or path, only the empty-text and parent steps run.
        /// </summary>
        public virtual void UpdateCaption()
		{
			// Update the document caption.
			if (FileHolder != null && FileHolder.FilePath != null)
			{
				this.Text = FileHolder.GetCaption(true);

                ComputeTruncatedCaption();
                
				String extraTip = String.Empty;
				if (FileHolder.IsModified && !FileHolder.IsModifiedByUser)
					extraTip = "\n" + MainForm.RString("SEQEDIT_MISC", "NON_USER_MODIFIED_INDICATOR_EXPLANATION");

				if (FileHolder.FilePath.Length != 0)
					ToolTipText = this.Text + extraTip + "\n" + FileHolder.FilePath;
				else if (!String.IsNullOrEmpty(extraTip))
					ToolTipText = this.Text + extraTip;
				else
					ToolTipText = String.Empty;
			}

			// An empty caption is replaced by a single space before the parent is notified.
			if (this.Text.Length == 0)
				this.Text = " ";

			// Notify the parent only if this is MDI child
			if (MdiParent != null)
				((MainForm)MdiParent).MdiChildWindowIconOrCaptionUpdated(this);
		}

        public virtual UndoStack UndoStack
        {
            get { return null; }
        }

        /// <summary>
        /// The base version only shows the window and restores it if minimized; overrides can add
        /// navigation to the given locations.
        /// </summary>
        public virtual void GotoLocation(Locations locations)
        {
            // For undo/redo, the user might want to see the document.
            Show();
            Win32Interop.WindowsFunction.RestoreWindowIfMinimized(this);
        }

        #region Goto Attribute Methods

        /// <summary>
        /// Handles a TestStand error trace entry that points to a show value dialog.
        /// Shows the dialog that has the issue and displays the Locations either behind the dialog or in the attribute file.
        /// </summary>
        /// <param name="fileHolder">Sequence file holder of the opened sequence file</param>
        /// <param name="topObject">ShowValuesDialogRoot object read from the dialog box that is being shown</param>
        /// <param name="locations">Locations to goto</param>
        public void GotoAttributeLocation(ITSFileHolder fileHolder, PropertyObject topObject, Locations locations)
        {
	        // We can only display attribute sub-locations.
	        // Also, if the location does not point into attributes then we can only display it for editable documents.

	        NationalInstruments.TestStand.Interop.API.Location location = locations[0];
	        // We can do complex navigation into the attributes only if the "Show Attributes" dialog has been shown.
	        bool canDisplayDialog = locations.CanDisplayDialog;

	        // An empty AttributesPath still qualifies when the element is the comment.
	        bool canEdit = location.AttributesPath.Length > 0 || (PropertyObjectElements)location.Element == PropertyObjectElements.Comment;

	        if (canEdit && canDisplayDialog)
	        {
		        PropertyObjectFile file = fileHolder.FileObject;
		        // The dialog is opened on the object at BaseAttributesPath; the full
		        // AttributesPath is handed to the engine so the next dialog opens at that spot.
		        PropertyObject subObject = topObject.GetPropertyObject(location.BaseAttributesPath, 0);
                PropertyObject[] refreshObjects = new PropertyObject[] { subObject };

                bool openForReadOnly = (file != null && MainForm.GetMainForm().ApplicationManager.CanEdit(file, EditKinds.ExpandedEditMask));
                bool canCheckOut = false;
                if (openForReadOnly)
                    canCheckOut = MainForm.GetMainForm().ApplicationManager.BeginEdit(file, (EditKinds)EditKinds.ExpandedEditMask, refreshObjects);
                if (!openForReadOnly || (openForReadOnly && !canCheckOut))  // This most common path
                {
                    // Brute force goto location. Functioning yet a poor approach.
                    MainForm.GetMainForm().Engine.SetLocationForNextDialog(
                            location.AttributesPath,
                            MiscUtil.PropertyObjectElementToSearchElement(location.Element),
                            location.SelStart,
                            location.SelLength);
                          
                    // Here openForReadOnly being true means BeginEdit failed. For an object that
                    // is not a type definition, the dialog is wrapped in an undo item creator; the
                    // file is marked modified and an undo item is posted only if edits were made.
                    bool didDisplayReadOnlyDialog = !subObject.IsTypeDefinition;
			        if (openForReadOnly && didDisplayReadOnlyDialog)
			        {
				        UndoItemCreator undoItemCreator = MainForm.GetMainForm().Engine.NewUndoItemCreator((EditKinds)EditKinds.ExpandedEditMask, file, String.Empty);
				        undoItemCreator.BeginEdit(subObject);
                        subObject.DisplayAttributesDialog("", file, 0); // Edit dialog
                        undoItemCreator.EndEdit();

                        if (undoItemCreator.HaveEditsBeenMade)
				        {
					        fileHolder.MarkAsModified();
					        undoItemCreator.CreateAndPostUndoItem(0, 0, null);
					        // TST-15451 : undoItemCreator.CreateAndPostUndoItem will set the undostack var in the fileholder because the
					        // file and object are being passed into the function
				        }
			        }
			        else  // This always executes if the sequence file is read-only
				        if (subObject.DisplayAttributesDialog("", file, openForReadOnly ? 0 : (int)ShowAttributesOptions.ForceEditMode))
					            fileHolder.MarkAsModified();

                    // Set only when a dialog path ran, so callers can tell the location was
                    // handled.
                    locations.LocationFound = true;
                }
                if (openForReadOnly) // File might have been checked-out
                    MainForm.GetMainForm().ApplicationManager.EndEdit(file, (EditKinds)EditKinds.ExpandedEditMask, refreshObjects, canCheckOut);
	        }
        }
        #endregion // Goto Attribute Methods

        /// <summary>
        /// Background color comes from the TestStand UI style; the other sizes are the designer
        /// defaults.
        /// </summary>
        private void InitializeComponent()
		{
            UIStyleClass ssc = new UIStyleClass();
            this.BackColor = ColorTranslator.FromWin32(ssc.BackgroundColor);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "DocumentBase";
            this.VisibleChanged += new System.EventHandler(this.DocumentBase_VisibleChanged);
		}

		/// <summary>
		/// Last visibility reported to the MDI parent; starts false, so the first visible change is
		/// reported as an open.
		/// </summary>
		private bool mVisibleNotified;

		private void DocumentBase_VisibleChanged(object sender, System.EventArgs e)
		{
      // Forwards every VisibleChanged; duplicates are dropped in NotifyParentOfVisible.
      NotifyParentOfVisible(this.Visible);
		}

		// Mono raises VisibleChanged more than once for one Show, so only a real change is passed on; where Mono raises
		// none (the Hide of a closing, cached or hidden-on-close MDI child, the Show of a reused one) the caller tells the parent itself.
		protected void NotifyParentOfVisible(bool visible)
		{
      // Without an MDI parent nothing is sent and the flag is left as it was, so a later call with
      // a parent still reports.
      if(MdiParent != null && visible != mVisibleNotified)
      {
        mVisibleNotified = visible;
        if(visible == true)
					((MainForm) MdiParent).MdiChildWindowOpened(this);
        else
          ((MainForm) MdiParent).MdiChildWindowClosed(this);
      }
		}

		/// <summary>
		/// Only WM_MDIACTIVATE is wrapped; the finally clears the flag even if base handling
		/// throws, otherwise every later pane activation would be ignored.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == (int)Win32Interop.WindowsMessages.WM_MDIACTIVATE)
			{
				mInsideWM_MDIACTIVATE = true;
				try
				{
					base.WndProc(ref m);
				}
				finally
				{
					mInsideWM_MDIACTIVATE = false;
				}
			}
			else
				base.WndProc (ref m);		
		}
		
		DockManagerEventHandlers mDockManagerEventHandlers;

		/// <summary>
		/// Holds one delegate instance per dock event, so the same instances are used for += and
		/// -=. mHandlersRegistered makes repeated add or remove calls do nothing.
		/// </summary>
		internal class DockManagerEventHandlers
		{
			readonly DocumentBase mDocumentBase;
			bool mHandlersRegistered;

			PaneEventHandler      mPaneEventHandler;
			PanesEventHandler     mPanesEventHandler;
			ControlPaneEventHandler mControlPaneEventHandler;
			PropertyChangedEventHandler mPropertyChangedEventHandler;
			
			/// <summary>
			/// Throws ArgumentNullException for a null document; the delegates bind to that
			/// document's handler methods.
			/// </summary>
			internal DockManagerEventHandlers(DocumentBase documentBase)
			{
				if (documentBase == null)
					throw new ArgumentNullException("documentBase");

				mDocumentBase = documentBase;
				mPaneEventHandler    = new PaneEventHandler(mDocumentBase.DockManager_AfterDockChange);
				mPanesEventHandler   = new PanesEventHandler(mDocumentBase.DockManager_AfterSplitterDrag);
				mControlPaneEventHandler = new ControlPaneEventHandler(mDocumentBase.DockManager_PaneActivate);
				mPropertyChangedEventHandler = new PropertyChangedEventHandler(mDocumentBase.DockManager_PropertyChanged);
			}

			internal void AddStandardBaseHandlers()
			{
				if (!mHandlersRegistered)
				{
					UltraDockManager dockManager = mDocumentBase.DockManager;
					dockManager.AfterDockChange += mPaneEventHandler;
					dockManager.AfterSplitterDrag += mPanesEventHandler;
					dockManager.PaneActivate += mControlPaneEventHandler;
					dockManager.PropertyChanged += mPropertyChangedEventHandler;
					mHandlersRegistered = true;
				}
			}

			internal void RemoveStandardBaseHandlers()
			{
				if (mHandlersRegistered)
				{
					UltraDockManager dockManager = mDocumentBase.DockManager;
					dockManager.AfterDockChange -= mPaneEventHandler;
					dockManager.AfterSplitterDrag -= mPanesEventHandler;
					dockManager.PaneActivate -= mControlPaneEventHandler;
					dockManager.PropertyChanged -= mPropertyChangedEventHandler;
					mHandlersRegistered = false;
				}
			}
		}

		//////////////////////////////////////////////////////////////////
		// Test for monitoring which parent window is active. Used to set 
		// focus to the last active window pane (i.e. thread window list).
		//////////////////////////////////////////////////////////////////
		protected override void OnActivated(System.EventArgs e)
		{
			base.OnActivated (e);
            RefreshViews(null, RefreshInfoFlags.Empty);

			MakeSureAPaneIsActive();
		}

		/// <summary>
		/// Acts only when this document is the main form's active MDI child and has a dock manager.
		/// It reactivates the remembered pane if that pane is still open. Otherwise it activates
		/// and remembers the first open pane in ControlPanes order; if every pane is closed,
		/// nothing is activated.
		/// </summary>
		public void MakeSureAPaneIsActive()
		{
			if(DockManager != null && MainForm.GetMainForm().ActiveMdiChild == this)
			{
				if (mLastActivePaneControl != null && !DockManager.PaneFromControl(mLastActivePaneControl).Closed)
					DockManager.PaneFromControl(mLastActivePaneControl).Activate();
				else
				{
					// Pick the first unclosed pane.  (Remember, this function doesn't get called a lot, so
					// this inefficiency shouldn't cause much impact).
					using (DockableControlPaneEnumerator paneEnum = DockManager.ControlPanes.GetEnumerator())
						while (paneEnum.MoveNext())
						{
							DockableControlPane nextPane = paneEnum.Current;
							if (!nextPane.Closed)
							{
								mLastActivePaneControl = nextPane.Control;
								nextPane.Activate();
								break;
							}
						}
				}
			}
		}

		private void DocumentBase_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			MainForm.GetMainForm().MainForm_DragEnter(sender, e);
		}

		private void DocumentBase_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			MainForm.GetMainForm().MainForm_DragDrop(sender, e);
		}

		/// <summary>
		/// With an active pane, Tab moves between dock panes instead of controls, wrapping at
		/// either end and skipping closed panes. Example with 3 panes, pane 1 active, going
		/// forward: try 2; if closed, wrap to 0 (one wrap); if closed, try 1. A second wrap ends
		/// the loop. If the pane reached is closed, the key is not handled.
		/// </summary>
		protected override bool ProcessTabKey(bool forward)
		{
			if (DockManager != null && DockManager.ActivePane != null)
			{
                int activePaneIndex = DockManager.ControlPanes.IndexOf(DockManager.ActivePane);
                int numCycles = 0;
                // The loop condition includes a compare w/ numCycles because we need to stop
                // eventually when we don't find an unclosed pane.
                do
                {
                    if (forward)
                    {
                        ++activePaneIndex;
                        if (activePaneIndex >= DockManager.ControlPanes.Count)
                        {
                            activePaneIndex = 0;
                            ++numCycles;
                        }
                    }
                    else
                    {
                        --activePaneIndex;
                        if (activePaneIndex < 0)
                        {
                            activePaneIndex = DockManager.ControlPanes.Count - 1;
                            ++numCycles;
                        }
                    }
                }
                while (numCycles < 2 && DockManager.ControlPanes[activePaneIndex].Closed);

                if (!DockManager.ControlPanes[activePaneIndex].Closed)
                {
                    DockManager.ControlPanes[activePaneIndex].Activate();
                    return true;
                }
                return false;
			}
			else
				return base.ProcessTabKey(forward);
		}

        // All history list entry code goes here.

        protected virtual IHistoryListEntry GetNewHistoryEntryForCurrentState(bool interDocumentEntry)
        {
            return null;
        }

        protected virtual void GotoLocationForLocalHistoryListEntry(IHistoryListEntry entry, bool forGoForward)
        {
        }

        /// <summary>
        /// Local entries are handled by this document's override. Inter-document entries resolve
        /// their target document, which is activated. With its history updates suppressed as the
        /// entry requires, the target goes to the entry's local location and stores a return entry
        /// to this document. The return entry goes on the target's back list when moving forward
        /// and on its forward list when moving back.
        /// </summary>
        protected void GotoProperViewHistoryListLocation(IHistoryListEntry entry, bool forGoForward)
        {
            if (!entry.IsInterDocumentEntry())
            {
                GotoLocationForLocalHistoryListEntry(entry, forGoForward);
                return;
            }

            bool suppressUpdate;
            DocumentBase targetDoc = entry.GetDocumentForInterDocumentEntry(out suppressUpdate);
            if (targetDoc == null)
            {
                // The %1 placeholder in the resource string is replaced with the entry's name
                // before the message is shown.
                string message = MainForm.RString("SEQEDIT_ERR_DESC", "UNABLE_TO_OPEN_DOC_FOR_NAV_HISTORY");
                message = message.Replace("%1", entry.Name);
                MainForm.MsgBox(message, MessageBoxIcon.Hand);
                return;
            }

            targetDoc.Activate();
            using (new ViewHistoryListUpdateSuppressor(targetDoc, suppressUpdate, true))
            {
                IHistoryListEntry localEntry = entry.GetLocalEntryForInterDocumentEntry();
                if (localEntry != null)
                    targetDoc.GotoLocationForLocalHistoryListEntry(localEntry, forGoForward);

                // Let the target document navigate back to this one.
                IHistoryListEntry returnEntry = GetNewHistoryEntryForCurrentState(true);
                if (returnEntry != null)
                    targetDoc.AddEntryToViewHistoryList(returnEntry, !forGoForward, false);
            }
        }

        /// <summary>
        /// Lists are newest-first. An entry equal to the current head is dropped. Otherwise the
        /// other list is cleared if asked, the entry is put at index 0, and the oldest entries are
        /// trimmed until both lists together hold at most 100. Example: target 60 and other 41
        /// after the insert drops target's last entry. The other list loses entries only when the
        /// target is down to its one new entry.
        /// </summary>
        public void AddEntryToViewHistoryList(IHistoryListEntry newEntry, bool addToForwardList, bool clearOtherList)
        {
            List<IHistoryListEntry> targetList = addToForwardList ? mViewHistoryForwardList : mViewHistoryBackList;
            List<IHistoryListEntry> otherList = addToForwardList ? mViewHistoryBackList : mViewHistoryForwardList;

            // Don't add the same location twice in a row.
            if (targetList.Count > 0 && newEntry.IsEquivalentEntry(targetList[0]))
                return;

            if (clearOtherList)
                otherList.Clear();

            targetList.Insert(0, newEntry);

            // Trim the oldest entries until both lists together fit the limit.
            while (targetList.Count + otherList.Count > MAX_TOTAL_HISTORY_LIST_SIZE)
            {
                if (targetList.Count > 1)
                    targetList.RemoveAt(targetList.Count - 1);
                else if (otherList.Count > 0)
                    otherList.RemoveAt(otherList.Count - 1);
            }

            MainForm.GetMainForm().UpdateDimmingForNavList();
        }

        /// <summary>
        /// Rewrites sequence names in both lists. Sequence-file entries that point to another
        /// document are matched by file path and id against a template built from the renamed file.
        /// Local ones are matched only when this document is the one renamed in. Call-graph entries
        /// are renamed only when local and for the same file.
        /// </summary>
        public void UpdateNavHistoryForSequenceRenamed(SequenceFileDocument docInWhichRenamed, string oldSequenceName, string newSequenceName)
        {
            SeqFileHistoryListEntry renamedFileEntry = new SeqFileHistoryListEntry();
            renamedFileEntry.mFilePath = docInWhichRenamed.SequenceFile.Path;
            renamedFileEntry.mFileId = docInWhichRenamed.SequenceFile.Id;

            List<IHistoryListEntry>[] historyLists = new List<IHistoryListEntry>[] { GetHistoryList(false), GetHistoryList(true) };
            foreach (List<IHistoryListEntry> historyList in historyLists)
            {
                foreach (IHistoryListEntry entry in historyList)
                {
                    SeqFileHistoryListEntry seqFileEntry = entry as SeqFileHistoryListEntry;
                    if (seqFileEntry != null)
                    {
                        bool refersToRenamedFile = seqFileEntry.IsInterDocumentEntry()
                            ? seqFileEntry.IsSameFileAsEntry(renamedFileEntry)
                            : this == docInWhichRenamed;
                        if (refersToRenamedFile && seqFileEntry.mSequenceName == oldSequenceName)
                            seqFileEntry.mSequenceName = newSequenceName;
                    }
                    else
                    {
                        SeqCallGraphHistoryListEntry callGraphEntry = entry as SeqCallGraphHistoryListEntry;
                        if (callGraphEntry != null && !callGraphEntry.IsInterDocumentEntry()
                            && callGraphEntry.IsSameFileAsEntry(renamedFileEntry.mFilePath, (int)renamedFileEntry.mFileId))
                            callGraphEntry.RenameSequence(oldSequenceName, newSequenceName);
                    }
                }
            }
        }

        /// <summary>
        /// Removes entries for the deleted sequence in both lists, using the same file matching as
        /// the rename update. Call-graph entries are removed only when local, for the same file,
        /// and rooted at that sequence.
        /// </summary>
        public void UpdateNavHistoryForSequenceDeleted(SequenceFileDocument docInWhichDeleted, string sequenceName)
        {
            SeqFileHistoryListEntry deletedFileEntry = new SeqFileHistoryListEntry();
            deletedFileEntry.mFilePath = docInWhichDeleted.SequenceFile.Path;
            deletedFileEntry.mFileId = docInWhichDeleted.SequenceFile.Id;

            List<IHistoryListEntry>[] historyLists = new List<IHistoryListEntry>[] { GetHistoryList(false), GetHistoryList(true) };
            foreach (List<IHistoryListEntry> historyList in historyLists)
            {
                // Walk backwards so entries can be removed while iterating.
                for (int index = historyList.Count - 1; index >= 0; index--)
                {
                    SeqFileHistoryListEntry seqFileEntry = historyList[index] as SeqFileHistoryListEntry;
                    if (seqFileEntry != null)
                    {
                        bool refersToDeletingFile = seqFileEntry.IsInterDocumentEntry()
                            ? seqFileEntry.IsSameFileAsEntry(deletedFileEntry)
                            : this == docInWhichDeleted;
                        if (refersToDeletingFile && seqFileEntry.mSequenceName == sequenceName)
                            historyList.RemoveAt(index);
                    }
                    else
                    {
                        SeqCallGraphHistoryListEntry callGraphEntry = historyList[index] as SeqCallGraphHistoryListEntry;
                        if (callGraphEntry != null && !callGraphEntry.IsInterDocumentEntry()
                            && callGraphEntry.IsSameFileAsEntry(deletedFileEntry.mFilePath, (int)deletedFileEntry.mFileId)
                            && callGraphEntry.UsesSequenceAsRoot(sequenceName))
                            historyList.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// The old path is paired with the file's current id to match entries made before the save.
        /// Only inter-document sequence-file entries are updated, taking the new path and display
        /// name.
        /// </summary>
        public void UpdateNavHistoryForSequenceFileSaveAs(SequenceFileDocument docWhichDidSaveAs, string oldFilePath)
        {
            SeqFileHistoryListEntry oldFileEntry = new SeqFileHistoryListEntry();
            oldFileEntry.mFilePath = oldFilePath;
            oldFileEntry.mFileId = docWhichDidSaveAs.SequenceFile.Id;

            List<IHistoryListEntry>[] historyLists = new List<IHistoryListEntry>[] { GetHistoryList(false), GetHistoryList(true) };
            foreach (List<IHistoryListEntry> historyList in historyLists)
            {
                foreach (IHistoryListEntry entry in historyList)
                {
                    SeqFileHistoryListEntry seqFileEntry = entry as SeqFileHistoryListEntry;
                    if (seqFileEntry != null && seqFileEntry.IsInterDocumentEntry() && seqFileEntry.IsSameFileAsEntry(oldFileEntry))
                    {
                        seqFileEntry.mFilePath = docWhichDidSaveAs.SequenceFile.Path;
                        seqFileEntry.mFileDisplayName = docWhichDidSaveAs.SequenceFile.AsPropertyObjectFile().DisplayName;
                    }
                }
            }
        }

        /// <summary>
        /// Drops every call-graph entry whose document is the closed one, from both lists; the loop
        /// runs backwards so removal keeps the remaining indexes valid.
        /// </summary>
        public void UpdateNavHistoryForSequenceCallGraphDocumentClosed(SeqEdit.SequenceCallGraph.SequenceCallGraphDocument docClosed)
        {
            List<IHistoryListEntry>[] historyLists = new List<IHistoryListEntry>[] { GetHistoryList(false), GetHistoryList(true) };
            foreach (List<IHistoryListEntry> historyList in historyLists)
            {
                for (int index = historyList.Count - 1; index >= 0; index--)
                {
                    SeqCallGraphHistoryListEntry callGraphEntry = historyList[index] as SeqCallGraphHistoryListEntry;
                    if (callGraphEntry != null && callGraphEntry.mDocument == docClosed)
                        historyList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// true gives the back list and false the forward list; the live list is returned, so
        /// callers that change it change this document's history.
        /// </summary>
        public List<IHistoryListEntry> GetHistoryList(bool backList)
        {
            return backList ? mViewHistoryBackList : mViewHistoryForwardList;
        }

        /// <summary>
        /// Pops the head of the back list (or the forward list) and goes there. For a local target,
        /// the state saved before the move is pushed on the opposite list, so going back fills the
        /// forward list. For an inter-document target, the return entry is stored by the target
        /// document instead. Exceptions are shown to the user; the menu dimming is updated either
        /// way.
        /// </summary>
        public void NavigateHistory(bool backwards)
        {
            using (new ViewHistoryListUpdateSuppressor(this, true, false))
            {
                try
                {
                    List<IHistoryListEntry> historyList = GetHistoryList(backwards);
                    if (historyList.Count > 0)
                    {
                        IHistoryListEntry currentEntry = GetNewHistoryEntryForCurrentState(false);
                        IHistoryListEntry targetEntry = historyList[0];
                        historyList.RemoveAt(0);

                        GotoProperViewHistoryListLocation(targetEntry, !backwards);

                        // Remember where we came from so the user can navigate back.
                        if (currentEntry != null && !targetEntry.IsInterDocumentEntry())
                            AddEntryToViewHistoryList(currentEntry, backwards, false);
                    }
                }
                catch (Exception ex)
                {
                    MainForm.DisplayException(ex);
                }
                MainForm.GetMainForm().UpdateDimmingForNavList();
            }
        }

        /// <summary>
        /// Jumps to position index in the back list (true) or forward list (false); index must be
        /// less than that list's count. Entries skipped locally move to the other list in order,
        /// behind the saved current state, and skipped inter-document entries are dropped. Example,
        /// back list [A, B, C], index 2, B inter-document: the current state goes to the forward
        /// list, A is held, B is discarded, and C is the target.
        /// </summary>
        public void NavigateHistoryToIndex(int index, bool backList)
        {
            List<IHistoryListEntry> sourceList = backList ? mViewHistoryBackList : mViewHistoryForwardList;
            List<IHistoryListEntry> destinationList = backList ? mViewHistoryForwardList : mViewHistoryBackList;
            IHistoryListEntry pendingEntry = GetNewHistoryEntryForCurrentState(false);

            // Move the skipped local entries to the other list; inter-document entries are dropped.
            for (int skipped = 0; skipped < index; skipped++)
            {
                if (!sourceList[0].IsInterDocumentEntry())
                {
                    if (pendingEntry != null)
                        destinationList.Insert(0, pendingEntry);
                    pendingEntry = sourceList[0];
                }
                sourceList.RemoveAt(0);
            }

            IHistoryListEntry targetEntry = sourceList[0];
            sourceList.RemoveAt(0);

            // The last skipped local entry is normally stored on the other list. If the target is
            // in another document, this document first goes to that entry, so its own view matches
            // the point the jump leaves from.
            if (pendingEntry != null)
            {
                if (targetEntry.IsInterDocumentEntry())
                {
                    using (new ViewHistoryListUpdateSuppressor(this, true, false))
                        GotoProperViewHistoryListLocation(pendingEntry, !backList);
                }
                else
                    destinationList.Insert(0, pendingEntry);
            }

            // Entries here are inserted directly, without the duplicate check or the size cap of
            // AddEntryToViewHistoryList.
            using (new ViewHistoryListUpdateSuppressor(this, true, false))
                GotoProperViewHistoryListLocation(targetEntry, !backList);

            MainForm.GetMainForm().UpdateDimmingForNavList();
        }

        /// <summary>
        /// Focus is called before base OnEnter, so entering the control focuses the control itself
        /// first.
        /// </summary>
        public class DockingPaneUserControlParent : System.Windows.Forms.UserControl
		{
			// This is derived from UserControl so that the DockingArea will have the
			// restoration behavior of UserControl. Everything else about this
			// class is a bit of a hack.
			protected override void OnEnter(EventArgs e)
			{
				Focus();
				base.OnEnter (e);
			}
		}

		/// <summary>
		/// Scoped override of the document's two history flags. The constructor records both values
		/// and sets to true only the ones requested, never to false. Dispose restores the recorded
		/// values, so nested suppressors unwind correctly when disposed in reverse order.
		/// </summary>
		protected class ViewHistoryListUpdateSuppressor : IDisposable
		{
			private DocumentBase mDoc;
			private bool mPrevSuppressUpdateSetting;
			private bool mPrevSuppressForwardListClearSetting;

			public ViewHistoryListUpdateSuppressor(DocumentBase doc, bool suppressUpdate, bool suppressForwardListClear)
			{
				mDoc = doc;
				mPrevSuppressUpdateSetting = mDoc.mSuppressViewHistoryListUpdate;
				mPrevSuppressForwardListClearSetting = mDoc.mSuppressViewHistoryForwardListClear;

				if (suppressUpdate)
					mDoc.mSuppressViewHistoryListUpdate = true;
				if (suppressForwardListClear)
					mDoc.mSuppressViewHistoryForwardListClear = true;
			}
			
			~ViewHistoryListUpdateSuppressor()
			{
				Dispose(false);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Only an explicit Dispose restores the flags; the finalizer path leaves the document
			/// untouched.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					mDoc.mSuppressViewHistoryListUpdate = mPrevSuppressUpdateSetting;
					mDoc.mSuppressViewHistoryForwardListClear = mPrevSuppressForwardListClearSetting;
				}
			}
		}
	}
}
