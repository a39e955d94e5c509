/*
 * Hosts an editor window for the engine's station globals. The constructor creates a file holder
 * and an undo stack, but the variables view is built later by DoPostConstructorInitialization.
 * That call must run before activation or refresh, since both use the view. RefreshViews uses the
 * file holder's change count to redraw the view, update the caption and push refreshes to type
 * palettes and sequence file documents. Closing only hides the window, so the same instance is
 * reshown. The nested view keeps focus on the last row until clicked, adds a reload command and
 * builds index paths for navigation.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;

namespace SeqEdit
{
	public class StationGlobalsDocument : DocumentBase, NationalInstruments.TestStand.TSUtils.IHelpSupport
	{
        /// <summary>
        /// Created in the constructor and returned by FileHolder; refresh, activation and
        /// navigation all go through it.
        /// </summary>
        private StationGlobalsFileHolder mFileHolder;
        
        /// <summary>
        /// Null until DoPostConstructorInitialization runs; OnActivated, RefreshViews and
        /// GotoLocation use it without a check.
        /// </summary>
        public StationGlobalsVariablesView VariablesViewControl;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private NationalInstruments.TestStand.Interop.API.UndoStack mUndoStack;
        public StationGlobalsDocument()
		{
			//	
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            SetSizeToDefault();
			
            Icon = MainForm.GetIconFromTSIconFile("ni_globals.ico");

            mFileHolder = new StationGlobalsFileHolder(this);
            // Each instance gets its own undo stack from the engine, exposed through the UndoStack
            // override.
            mUndoStack = MainForm.GetMainForm().Engine.NewUndoStack();
		}

        /// <summary>
        /// Makes the globals file the application's selected file and pushes the view's selection
        /// to the managers before the base activation runs.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            if (FileHolder != null)
                MainForm.GetMainForm().ApplicationManager.SelectedPropertyObjectFile = FileHolder.FileObject;

            VariablesViewControl.UpdateSelectedPropertyObjectOnManagers(true);
            base.OnActivated(e);
        }
       
        public override bool CanDoFind
        {
            get
            {
                return true;
            }
        }

        public override NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder FileHolder
        {
            get
            {
                return mFileHolder;
            }
        }

        public override void RefreshViews(object objToExcludeFromRefreshing, NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags flags)
        {
            // Read once so the same answer drives both the decision to refresh and the
            // cross-document propagation; RecordChangeCount at the end moves the baseline so later
            // calls see only newer edits.
            bool changeCountHasIncremented = FileHolder.ChangeCountIncremented();
           
            // Refresh views if the flags request it or if the file has changed.
            if ((((flags & NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.eRefreshTypePaletteCategories) != 0) ||
                ((flags & NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.eShowMostRecentValues) != 0)) ||
                changeCountHasIncremented)
            {
                // Invoke any type palettes that may need to refresh their views.
                if (changeCountHasIncremented)
                {
                    // Only an actual change to the globals file reaches the type palettes and the
                    // sequence file documents; those documents get the flags plus category refresh
                    // and retained expansion. A request carrying only eShowMostRecentValues
                    // refreshes just this window.
                    MainForm.GetMainForm().TypePalettes.OnRefreshAllViewsForFileHolder(FileHolder, flags);

                    // Refresh all the sequence file documents with the new data type change.
                    MainForm.GetMainForm().RefreshViews(MainForm.DocTypes.SeqFileDoc, null, flags | NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.eRefreshTypePaletteCategories | NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.eRetainExpansion);
                }

                // The view that started the change is passed in as objToExcludeFromRefreshing and
                // is skipped, so it is not rebuilt while it is the source.
                if (objToExcludeFromRefreshing != VariablesViewControl)
                {
                    VariablesViewControl.FileHolder = FileHolder;
                    // The view refresh is value-only exactly when eValueChangeOnly is set in
                    // flags.
                    VariablesViewControl.RefreshViews((flags & NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.eValueChangeOnly) != 0);
                }

                // Update the title bar to match the file name.
                this.UpdateCaption();

                FileHolder.RecordChangeCount();
            }
        }

        public override void UpdateCaption()
        {
            MainForm.GetMainForm().TypePalettes.OnUpdateCaptionForFileHolder(FileHolder);
            base.UpdateCaption();
        }

        public override UndoStack UndoStack
        {
            get
            {
                return this.mUndoStack;
            }
        }

        /// <summary>
        /// Nothing happens unless the view finds the location; then the window is shown, restored
        /// if minimized, and the attribute part of the location is resolved against the globals
        /// file object.
        /// </summary>
        public override void GotoLocation(Locations locations)
        {
            if (VariablesViewControl.GotoLocation(locations))
            {
                this.Show();
                Win32Interop.WindowsFunction.RestoreWindowIfMinimized(this);
                GotoAttributeLocation(FileHolder, FileHolder.FileObject.AsPropertyObject(), locations);
            }
        }

        /// <summary>
        /// Call once after construction: it builds four 200-pixel columns (name, value, type,
        /// comment) and the view, docks the view to fill the window, sets the caption and records
        /// the change count.
        /// </summary>
        public void DoPostConstructorInitialization()
        {
            NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn[] variablesViewColumns = new NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn[]
            {
                new NationalInstruments.TestStand.TSDotNetUIControls.NameColumn(MainForm.GetTSEngine(), MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"), 200, true, 0),
                new NationalInstruments.TestStand.TSDotNetUIControls.ValueColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "VALUE_COLUMN"), 200, true, 1),
                new NationalInstruments.TestStand.TSDotNetUIControls.TypeColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_COLUMN"), 200, true, 2),
                new NationalInstruments.TestStand.TSDotNetUIControls.CommentColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "COMMENT_COLUMN"), 200, true, 3)
            };

            // Now we have to create a dummy/placeholder root node/object for the variablesview.
            // We do this so that the actual root node/object of StationGlobals is not actually
            // editable.
            PropertyObject dummyRoot = MainForm.GetMainForm().Engine.NewPropertyObject(0, false, "", 0);
            dummyRoot.SetPropertyObject("StationGlobals", 513, MainForm.GetMainForm().Engine.Globals);
            // The dummy object has just the one subproperty added above, so index 0 names the
            // globals; that child becomes the view's root while the dummy stays outside the view.
            PropertyObject root = dummyRoot.GetPropertyObject(dummyRoot.GetNthSubPropertyName("", 0, 0), 1024);

            VariablesViewControl = new StationGlobalsVariablesView(variablesViewColumns, MainForm.GetMainForm(), root, FileHolder);
            // The view receives the application manager's underlying control, cast to the UI
            // ApplicationMgr type.
            VariablesViewControl.ApplicationMgr = MainForm.GetMainForm().ApplicationManager.GetOcx() as NationalInstruments.TestStand.Interop.UI.ApplicationMgr;

            // Default to the last property in station globals.
            if (VariablesViewControl.Root.GetNumChildren() > 0)
                VariablesViewControl.WndPropertyPanel.SetFocusCell(VariablesViewControl.Root.GetNumChildren() - 1, 0);

            this.Controls.Add(VariablesViewControl);
            VariablesViewControl.Dock = DockStyle.Fill;

            this.UpdateCaption();

            // Record fileOfChangedObject change count so that when we view Station Globals for the first time,
            // it won't be marked with an asterisk because of the refreshes done during initialization.
            FileHolder.RecordChangeCount();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // stationGlobalsDoc
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(512, 294);
            this.Name = "StationGlobalsDocument";
            this.Text = "StationGlobalsDocument";
            this.VisibleChanged += new System.EventHandler(this.StationGlobalsDoc_VisibleChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.StationGlobalsDoc_Closing);
            this.ResumeLayout(false);
		}
		#endregion


        /// <summary>
        /// Read from the engine on every access, independent of mFileHolder.
        /// </summary>
        public NationalInstruments.TestStand.Interop.API.PropertyObjectFile StationGlobalsFile
        {
            get
            {
                return MainForm.GetTSEngine().GlobalsFile;
            }
        }

        /// <summary>
        /// Cancelling the close keeps the form and its state alive; the window is hidden and the
        /// parent is told it is no longer visible, so it can be reshown later.
        /// </summary>
        private void StationGlobalsDoc_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
            NotifyParentOfVisible(false);
        }

        /// <summary>
        /// Each time the window becomes visible the caption is refreshed and the size reset to
        /// default; hiding triggers neither.
        /// </summary>
        private void StationGlobalsDoc_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible)
            {
                UpdateCaption();
            }

            // Reset to default size.
            if (this.Visible)
            {
                SetSizeToDefault(); 
            }
        }

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get { return String.Empty; }
        }

        public int HelpID
        {
            get
            {
                return 9415; 
            }
        }

        #endregion

        #region Station Globals Variables View Class

        public class StationGlobalsVariablesView : NationalInstruments.TestStand.SeqEdit.Support.SeqEditVariablesView
        {
            bool mUpdateInitialFocusOnRefresh;

            /// <summary>
            /// A new empty set is returned on each read, so no identifier starts expanded.
            /// </summary>
            public override ISet<string> IdentifiersExpandedByDefault
            {
                    get
                    {
                        var sourceList = new HashSet<string>();                     
                        return sourceList;
                    }
            }

            #region Public Methods

            public StationGlobalsVariablesView(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn[] columns, NationalInstruments.TestStand.SeqEdit.Support.ITSApplication app,
                NationalInstruments.TestStand.Interop.API.PropertyObject root, NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder fileHolder)
                : base(columns, app, root, fileHolder)
            {
                this.SortRoot = true; // Enable the sorting of the property rows.
                // Stays true until the first click on the property panel, so refreshes move focus
                // to the last row only until the user picks a cell.
                mUpdateInitialFocusOnRefresh = true;
                this.WndPropertyPanel.Click += new System.EventHandler(WndPropertyPanel_Click);
                this.WndPropertyPanel.AutomaticStateHandling = true;
            }

            #endregion

            #region Protected / Private Methods

            private void WndPropertyPanel_Click(object sender, System.EventArgs e)
            { 
                mUpdateInitialFocusOnRefresh = false;
            }

            public override void RefreshViews(bool valueChangeOnly)
            {
                base.RefreshViews(valueChangeOnly);

                // With 4 children focus goes to row 3, column 0; with none, focus is left alone.
                if (mUpdateInitialFocusOnRefresh && this.Root.GetNumChildren() > 0)
                    this.WndPropertyPanel.SetFocusCell(this.Root.GetNumChildren() - 1, 0);
            }

            public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
            {
                // The base menu is always built without refactoring tools, whatever
                // addRefactoringTools says; the reload item is appended after the base items.
                base.BuildContextMenu(contextMenu, false);
               
                MenuItem refreshMenuItem = new MenuItem(NationalInstruments.TestStand.TSUtils.MiscUtil.RString(Engine, "VARIABLES_VIEW_CONTROL", "RELOAD_STATION_GLOBALS"), new System.EventHandler(ReloadStationGlobals));
                contextMenu.MenuItems.Add(refreshMenuItem);
            }

            /// <summary>
            /// Expects FileHolder to be a StationGlobalsFileHolder; the reload is marked as user
            /// initiated and reloads the document when the disk file was modified.
            /// </summary>
            protected void ReloadStationGlobals(object sender, System.EventArgs e)
            {
                (this.FileHolder as StationGlobalsFileHolder).ReloadIfModifiedDiskFile(reloadDocIfModified: true, userInitiated: true);
            }

            /// <summary>
            /// Returns row indices from the view root down to the property at
            /// location.BaseAttributesPath, built bottom-up by inserting each level's index at the
            /// front. Example: root → Limits (subproperty 2) → element [1] gives [2, 1]. When
            /// hidden properties are not shown and the target or its parent is hidden,
            /// propertyIsHidden is set, the selection is cleared and the path restarts from the
            /// parent, so the result points at the nearest shown ancestor.
            /// </summary>
            public override List<int> BuildIndicesForGotoLocation(NationalInstruments.TestStand.Interop.API.PropertyObjectFile file, Location location, out bool propertyIsHidden)
            {
                PropertyObject currentPropObject = (FileHolder.FileObject as PropertyObject).GetPropertyObject(location.BaseAttributesPath, 0);
                // The view root's own object, where the upward walk stops.
                PropertyObject rootPropObject = Root.PropertyObject.GetPropertyObject("", 0);
                List<int> indices = new List<int>();
                propertyIsHidden = false;
               
                // A target with no parent, or the root itself, maps to the single index 0.
                if (currentPropObject.Parent == null || currentPropObject == rootPropObject)
                {
                    indices.Add(0);
                }
                else
                {
                    do
                    {
                        if (currentPropObject.Parent == null)
                            break; // We should never really hit this, but it's a check for robustness.

                        // Array elements are found by their offset within the parent array rather
                        // than by a subproperty index.
                        if (NationalInstruments.TestStand.TSUtils.MiscUtil.IsArrayElement(currentPropObject))
                        {
                            string location1 = currentPropObject.GetLocation(currentPropObject.Parent);
                            indices.Insert(0, currentPropObject.Parent.GetArrayOffset("", 0, location1));
                        }
                        else
                        {
                            int nSubPropertyIndex = currentPropObject.Parent.GetSubPropertyIndex("", 0, currentPropObject.Name);
                            if (!this.ShowHiddenProperties())
                            {
                                if (this.IsPropertyHidden(currentPropObject) || this.IsPropertyHidden(currentPropObject.Parent))
                                {
                                    // Indices gathered so far lie below the hidden level and are
                                    // dropped.
                                    indices.Clear();

                                    // The continue below jumps to the loop test, so if this parent
                                    // is the root the walk ends with an empty list.
                                    currentPropObject = currentPropObject.Parent;
                                    propertyIsHidden = true;
                                    location.SelStart = 0;
                                    location.SelLength = 0;
                                    // Now that we are aware the data is hidden, withholding that information isn't helpful, so
                                    // restart off at the first level we are aware of.
                                    continue;
                                }
                            }
                            indices.Insert(0, nSubPropertyIndex);
                        }
                        currentPropObject = currentPropObject.Parent;
                    } while (currentPropObject != rootPropObject);
                }
                
                return indices;
            }
            #endregion
        }
        #endregion
    }
}
