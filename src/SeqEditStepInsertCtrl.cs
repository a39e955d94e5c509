/*
 * Hosts a StepInsertCtrlNet as a docked pane and routes its requests to whichever document is the
 * active MDI child. The constructor first builds the inner control, then initializes it with the
 * engine and executions and subscribes handlers to its step types, templates and I/O
 * configurations events. Those handlers insert steps, sequences or properties into the active
 * document, answer can-edit queries and mark edited files as modified. Two pieces of shared state
 * decide refresh work: the templates file holder's recorded change count and the
 * mConfigurationsModified flag. RefreshViews reads both and resets them after refreshing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using NationalInstruments.TestStand.Interop.API;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.SeqEdit.Support;
using static NationalInstruments.TestStand.TSDotNetUIControls.StepInsertCtrlNet;
using static NationalInstruments.TestStand.TSDotNetUIControls.StepInsertCtrlNet.TemplatesViewNet;
using static NationalInstruments.TestStand.TSDotNetUIControls.StepInsertCtrlNet.IOConfigurationsViewNet;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// Docked pane that hosts the step types, templates and I/O configurations views.
	/// </summary>
	public class SeqEditStepInsertCtrl : MainFormDockedCtrlBase, ITSDocument, IHelpSupport
	{
        #region ITSDocument Properties & Methods

        /// <summary>
        /// Holder for the templates file, exposed as both TemplatesFileHolder and FileHolder;
        /// RefreshViews compares its change count against the last recorded value to decide whether
        /// the templates view needs refreshing.
        /// </summary>
        private TemplatesFileHolder mFileHolder;
        /// <summary>
        /// Set when the I/O configurations view reports an edit and cleared by RefreshViews once
        /// that view has been refreshed, so configurations refresh only after a change or a forced
        /// refresh.
        /// </summary>
        private bool mConfigurationsModified;
       /// <summary>
       /// Inner control created in InitializeComponent; every handler in this class reaches its
       /// views through it.
       /// </summary>
       public StepInsertCtrlNet mStepInsertCtrl;
        public FileHolderBase TemplatesFileHolder
        {
            get
            {
                return mFileHolder;
            }
        }

        /// <summary>
        /// InitializeComponent must run before any subscription below, because it is what creates
        /// mStepInsertCtrl.
        /// </summary>
        public SeqEditStepInsertCtrl() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            mStepInsertCtrl.Initialize(MainForm.GetTSEngine(), MainForm.GetMainForm().ApplicationManager.Executions);
            mStepInsertCtrl.TemplatesViewControl.CanInsertProperty += this.mTemplatesViewControl_CanInsertProperty;
            mStepInsertCtrl.TemplatesViewControl.InsertTemplateProperty += this.mTemplatesViewControl_InsertingProperty;
            mStepInsertCtrl.InsertStep += this.mStepInsertCtrl_InsertStep;
            mStepInsertCtrl.TemplatesViewControl.InsertTemplateStep += this.mTemplatesViewControl_InsertStep;
            mStepInsertCtrl.TemplatesViewControl.InsertTemplateSequence += this.mTemplatesViewControl_InsertSequence;
            mStepInsertCtrl.TemplatesViewControl.CanEditActiveSequence += this.mTemplatesViewControl_CanEditSequence;
            mStepInsertCtrl.TemplatesViewControl.CanEditActiveSequenceFile += this.OnCanEditActiveSequenceFile;
            // The same handler answers this query for both the templates view and the outer
            // control.
            mStepInsertCtrl.CanEditActiveSequenceFile += this.OnCanEditActiveSequenceFile;
            mStepInsertCtrl.TemplatesViewControl.CanEditFile += this.mTemplatesViewControl_CanEditFile;
            mStepInsertCtrl.TemplatesViewControl.EditingFile += this.mTemplatesViewControl_EditingFile;
            mStepInsertCtrl.TemplatesViewControl.FileEdited += this.mTemplatesViewControl_FileEdited;
            mStepInsertCtrl.TemplatesViewControl.ResolveShortcut += this.TemplatesViewControl_ResolveShortcut;

            // Commands from I/O Configurations tab page
            mStepInsertCtrl.IOConfigurationsViewControl.InsertCreateSessionStep += this.mInstrumentConfigsViewControl_InsertCreateSessionStep;
            mStepInsertCtrl.IOConfigurationsViewControl.CanEditActiveSequence += this.mInstrumentConfigsViewControl_CanEditSequence;
            mStepInsertCtrl.IOConfigurationsViewControl.EditingFile += this.mInstrumentConfigsViewControl_EditingFile;
            mStepInsertCtrl.IOConfigurationsViewControl.FileEdited += this.mInstrumentConfigsViewControl_FileEdited;
            mStepInsertCtrl.IOConfigurationsViewControl.ResolveShortcut += this.InstrumentConfigsViewControl_ResolveShortcut;

            mStepInsertCtrl.TypesModified += this.mStepInsertCtrl_TypesModified;

            // Created after the subscriptions. RecordChangeCount stores a baseline, so the first
            // non-forced RefreshViews refreshes templates only if the file has changed since
            // construction.
            mFileHolder = new TemplatesFileHolder(this);
            FileHolder.RecordChangeCount();
            mConfigurationsModified = false;


            // Listen for sequence file closing
            MainForm.GetMainForm().ApplicationManager.SequenceFileClosing += this.ApplicationManager_SequenceFileClosing;
		}

        #region Events For Instrument Configurations Tab Support

        /// <summary>
        /// Inserts the step carried by the event into the active sequence file document; nothing
        /// happens when the active child is another kind of window. A COMException is displayed
        /// rather than thrown. mInsertAbove is cleared even after a failure because the reset
        /// follows the catch. Focus then goes to the templates view.
        /// </summary>
        private void mInstrumentConfigsViewControl_InsertCreateSessionStep(InsertCreateSessionStepEventArgs e)
        {
            // Inserts a new CreateSession called with a specified configuration.
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc != null)
            {
                seqFileDoc.ShowStepsPane();
                try
                {
                    // Placement example: with mInsertAbove true and VariablesViewNet.InsertBelow
                    // false the step goes above the selection; if either condition fails it goes
                    // below.
                    seqFileDoc.InsertStep(e.StepToInsert, false, seqFileDoc.mInsertAbove && !VariablesViewNet.InsertBelow);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    MainForm.DisplayException(ex);
                }
                seqFileDoc.mInsertAbove = false;
                mStepInsertCtrl.TemplatesViewControl.Focus();
            }
        }

        /// <summary>
        /// Edit is refused outright when no sequence file document is active; otherwise the
        /// document decides with CanEditSequence(false).
        /// </summary>
        private void mInstrumentConfigsViewControl_CanEditSequence(EditEventArgs e)
        {
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc == null)
                e.AllowEdit = false;
            else
                e.AllowEdit = seqFileDoc.CanEditSequence(false);
        }

        private void InstrumentConfigsViewControl_ResolveShortcut(ResolveShortcutArgs e)
        {
            e.ShortCut = MainForm.GetMainForm().ResolveShortcut(e.ActionName);
        }

        /// <summary>
        /// Raising the flag makes the next RefreshViews refresh the I/O configurations view.
        /// ValuesOnly edits request only a value refresh of all views; other edits request a full
        /// refresh.
        /// </summary>
        private void mInstrumentConfigsViewControl_FileEdited(FileEditedEventArgs e)
        {
            mConfigurationsModified = true;
            if (e.ValuesOnly)
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ValueRefresh);
            else
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.None);
        }

        private void mInstrumentConfigsViewControl_EditingFile(EditingFileEventArgs e)
        {
            e.AllowEdit = true; // We already guaranteed this when we returned CanEditSequenceFile = true
        }
        #endregion

        private void TemplatesViewControl_ResolveShortcut(ResolveShortcutArgs e)
        {
            e.ShortCut = MainForm.GetMainForm().ResolveShortcut(e.ActionName);
        }
        #region Events For Templates Tab Support

        /// <summary>
        /// Tests the active MDI child against four document types in turn, and the matching
        /// document's view reports through AcceptsInsertions whether it can take a property and
        /// under which node. Any other window refuses, leaving ParentName as the empty string.
        /// </summary>
        public void mTemplatesViewControl_CanInsertProperty(InsertTemplatePropertyEventArgs e)
        {
            Form activeMdiChild = MainForm.GetMainForm().ActiveMdiChild;
            string InsertNode = "";
            if (activeMdiChild is SequenceFileDocument)
            {
                e.AllowEdit = (activeMdiChild as SequenceFileDocument).VariablesViewControl.AcceptsInsertions(out InsertNode);
            }
            else if (activeMdiChild is UserManagerDocument)
            {
                e.AllowEdit = (activeMdiChild as UserManagerDocument).mUsersViewControl.AcceptsInsertions(out InsertNode);
            }
            else if (activeMdiChild is StationGlobalsDocument)
            {
                e.AllowEdit = (activeMdiChild as StationGlobalsDocument).VariablesViewControl.AcceptsInsertions(out InsertNode);
            }
            else if (activeMdiChild is TypePalettesDocument)
            {
                e.AllowEdit = (activeMdiChild as TypePalettesDocument).mTypesViewControl.AcceptsInsertions(out InsertNode);
            }
            else
            {
                e.AllowEdit = false;
            }
            e.ParentName = InsertNode;
        }

        /// <summary>
        /// Each branch checks the document type and its view's AcceptsInsertions together, so a
        /// type match whose view refuses falls through. In that case VariablesViewControl is left
        /// unassigned, and ParentName gets whatever the last evaluated AcceptsInsertions call
        /// wrote. Only the sequence file document branch also brings its variables pane into view.
        /// </summary>
        public void mTemplatesViewControl_InsertingProperty(InsertTemplatePropertyEventArgs e)
        {
            Form activeMdiChild = MainForm.GetMainForm().ActiveMdiChild;
            string InsertNode = "";
            if (activeMdiChild is SequenceFileDocument && (activeMdiChild as SequenceFileDocument).VariablesViewControl.AcceptsInsertions(out InsertNode))
            {
                (activeMdiChild as SequenceFileDocument).ShowVariablesPane();
                e.VariablesViewControl = (activeMdiChild as SequenceFileDocument).VariablesViewControl;
            }
            else if (activeMdiChild is UserManagerDocument && (activeMdiChild as UserManagerDocument).mUsersViewControl.AcceptsInsertions(out InsertNode))
            {
                e.VariablesViewControl = (activeMdiChild as UserManagerDocument).mUsersViewControl;
            }
            else if (activeMdiChild is StationGlobalsDocument && (activeMdiChild as StationGlobalsDocument).VariablesViewControl.AcceptsInsertions(out InsertNode))
            {
                e.VariablesViewControl = (activeMdiChild as StationGlobalsDocument).VariablesViewControl;
            }
            else if (activeMdiChild is TypePalettesDocument && (activeMdiChild as TypePalettesDocument).mTypesViewControl.AcceptsInsertions(out InsertNode))
            {
                e.VariablesViewControl = (activeMdiChild as TypePalettesDocument).mTypesViewControl;
            }
            e.ParentName = InsertNode;
        }

        /// <summary>
        /// Inserts a new step of the named type into the active sequence file document, using the
        /// same above/below rule as template insertion. The step types tree's active node is
        /// captured before the insertion and reselected afterwards, and focus returns to the tree.
        /// Nothing happens if no sequence file document is active.
        /// </summary>
        public void mStepInsertCtrl_InsertStep(InsertStepEventArgs e)
        {
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc != null)
            {
                UltraTreeNode node = mStepInsertCtrl.StepTypesTree.ActiveNode;
                seqFileDoc.ShowStepsPane();
                seqFileDoc.InsertNewStep(e.TypeName, false, seqFileDoc.mInsertAbove && !VariablesViewNet.InsertBelow);
                seqFileDoc.mInsertAbove = false;
                node.Selected = true;
                mStepInsertCtrl.StepTypesTree.Focus();

            }
        }

        /// <summary>
        /// Same flow as the I/O configuration insert: show the steps pane, insert, display any
        /// COMException, then clear mInsertAbove and refocus the templates view.
        /// </summary>
        public void mTemplatesViewControl_InsertStep(InsertTemplateStepEventArgs e)
        {
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc != null)
            {
                seqFileDoc.ShowStepsPane();
                try
                {
                    seqFileDoc.InsertStep(e.Step, false, seqFileDoc.mInsertAbove && !VariablesViewNet.InsertBelow);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    MainForm.DisplayException(ex);
                }
                seqFileDoc.mInsertAbove = false;
                mStepInsertCtrl.TemplatesViewControl.Focus();
            }
        }

        // called when a user makes an insert action.
        public void mTemplatesViewControl_InsertSequence(InsertTemplateSequenceEventArgs e)
        {
            // Without an active sequence file document the request is answered only with a system
            // beep.
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc != null)
            {
                seqFileDoc.ShowSequencesPane();
                String newName, newNamePrefix;
                newName = newNamePrefix = e.Sequence.Name;
                int namePostfix = 2;
                // Adds an increasing numeric suffix until the name is unused. For example, if
                // "Test" and "Test_2" both exist, the loop tries "Test_2" and then settles on
                // "Test_3".
                while ((seqFileDoc.FileHolder.FileObject as SequenceFile).SequenceNameExists(newName))
                {
                    newName = newNamePrefix + "_" + MiscUtil.IntToString(namePostfix, false);
                    namePostfix++;
                }
                e.Sequence.Name = newName;
                // Passing NumSequences as the index appends the sequence after the last existing
                // one.
                seqFileDoc.InsertSequence(e.Sequence, seqFileDoc.mSeqFileMgr.SequenceFile.NumSequences);
                mStepInsertCtrl.TemplatesViewControl.Focus();
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }

        // slot called when user looks at Edit and UI considers the "Edit Sequence" menu command.
        public void mTemplatesViewControl_CanEditSequence(EditEventArgs e)
        {
            // Same rule as the I/O configurations version: refused without a sequence file
            // document, otherwise decided by CanEditSequence(false).
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc == null)
                e.AllowEdit = false;
            else
                e.AllowEdit = seqFileDoc.CanEditSequence(false);
        }

        // slot called when user looks at Edit and UI considers the "View/Edit TS file" menu command.
        public void OnCanEditActiveSequenceFile(EditEventArgs e)
        {
            // Refused without a sequence file document, otherwise decided by
            // CanEditSequenceFile(false).
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            if (seqFileDoc == null)
                e.AllowEdit = false;
            else
                e.AllowEdit = seqFileDoc.CanEditSequenceFile(false);
        }

        /// <summary>
        /// Chooses the file whose step types the tree should show. A file is chosen only when the
        /// active child is a SequenceFileDocument or TypePalettesDocument holding a SequenceFile;
        /// in every other case null is passed. The tree nodes are then rebuilt.
        /// </summary>
        public void UpdateOnActiveMDIWindowOrFileOfWindowChanged()
        {
            // Test if the active MDI is Sequence File Document or a Type Palettes Document.
            PropertyObjectFile fileObj = null;
            DocumentBase activeDocBase = MainForm.GetMainForm().ActiveMdiChild as DocumentBase;
            if (activeDocBase != null && activeDocBase.FileHolder != null &&
                activeDocBase.FileHolder.FileObject is SequenceFile)
            {
                if (activeDocBase is SequenceFileDocument || activeDocBase is TypePalettesDocument)
                {
                    fileObj = activeDocBase.FileHolder.FileObject;
                }
            }
            mStepInsertCtrl.SelectedFile = fileObj;
            mStepInsertCtrl.UpdateStepTypesTreeNodes(true);
        }

        /// <summary>
        /// A single check of the "*" privilege enables or disables all four areas together.
        /// </summary>
        public void UpdateDimState()
        {
            bool currentUserPrivCheck = MainForm.GetTSEngine().CurrentUserHasPrivilege("*");
            mStepInsertCtrl.AdapterToolbarEnabled = currentUserPrivCheck;
            mStepInsertCtrl.StepTypesEnabled = currentUserPrivCheck;
            mStepInsertCtrl.TemplatesEnabled = currentUserPrivCheck;
            mStepInsertCtrl.ConfigurationsViewEnabled = currentUserPrivCheck;
        }

        /// <summary>
        /// The arguments are ignored; clearing the cache makes the next UpdateStepTypesTreeNodes
        /// rebuild from scratch.
        /// </summary>
        public void UpdateForTypeAddedOrRemoved(bool added, NationalInstruments.TestStand.Interop.API.PropertyObject type, NationalInstruments.TestStand.Interop.API.PropertyObjectFile file)
        {
            mStepInsertCtrl.ClearCachedStepTypeTreeNodes();
        }

        /// <summary>
		/// This method is called explicitly when the caller wants us to update our tree.
        /// It normally means that the edit mode was changed.
		/// </summary>
		public void ClearCachedStepTypeTreeNodesAndUpdate()
        {
			// Clearing first means the update that follows rebuilds nodes instead of reusing stale
			// cached ones.
			mStepInsertCtrl.ClearCachedStepTypeTreeNodes();
            UpdateOnActiveMDIWindowOrFileOfWindowChanged();
        }

        /// <summary>
        /// This and the other empty ITSDocument members below have no effect for this pane.
        /// </summary>
        public void UpdateCaption()
        {
        }

        /// <summary>
        /// Always null, so this pane provides no undo history.
        /// </summary>
        public UndoStack UndoStack
        {
            get
            {
                return null;
            }
        }

        public void OnPathChangedBySaveAs(string originalPath)
        {
        }

        public void RefreshForFileUnlock()
        {
        }

        /// <summary>
        /// The adapter toolbar and step types tree are refreshed on every call unless the tree
        /// itself is the excluded object. The templates and configurations views refresh only on
        /// ForceRefresh or after their own change, and either one is skipped when it is the
        /// excluded object.
        /// </summary>
        public void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            if (objToExcludeFromRefreshing != (object)mStepInsertCtrl.StepTypesTree)
            {
                mStepInsertCtrl.RefreshAdapterToolbar();
                mStepInsertCtrl.UpdateStepTypesTreeNodes(true);
            }

            // Refresh the templates only when forced or when the templates file changed
            if ((flags & RefreshInfoFlags.ForceRefresh) != 0 || FileHolder.ChangeCountIncremented())
            {
                if (objToExcludeFromRefreshing != (object)mStepInsertCtrl.TemplatesViewControl)
                {
                    mStepInsertCtrl.TemplatesViewControl.RefreshViews((flags & RefreshInfoFlags.ValueRefresh) != 0);
                }
                // Recorded even when the templates view was excluded, so the same change does not
                // trigger a second refresh on the next call.
                FileHolder.RecordChangeCount();
            }

            // Refresh the I/O configurations only when forced or when they changed
            if ((flags & RefreshInfoFlags.ForceRefresh) != 0 || mConfigurationsModified)
            {
                if (objToExcludeFromRefreshing != (object)mStepInsertCtrl.IOConfigurationsViewControl)
                {
                    mStepInsertCtrl.IOConfigurationsViewControl.RefreshViews((flags & RefreshInfoFlags.ValueRefresh) != 0);
                }
                // Cleared even when the configurations view was excluded, for the same reason as
                // recording the change count above.
                mConfigurationsModified = false;
            }
        }

        private void InitializeComponent()
        {
            this.mStepInsertCtrl = new NationalInstruments.TestStand.TSDotNetUIControls.StepInsertCtrlNet();
            this.SuspendLayout();
            // 
            // mStepInsertCtrl
            // 
            this.mStepInsertCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mStepInsertCtrl.Location = new System.Drawing.Point(0, 0);
            this.mStepInsertCtrl.Name = "stepInsertCtrl1";
            this.mStepInsertCtrl.TabIndex = 0;
            // 
            // SeqEditStepInsertCtrl
            // 
            this.Controls.Add(this.mStepInsertCtrl);
            this.Name = "SeqEditStepInsertCtrl";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Marks a holder modified when its file's type usage list contains the changed type's
        /// name, then lets the inner control update for that type. AllFileHolders here holds at
        /// most the templates holder.
        /// </summary>
        public void UpdateForChangedType(PropertyObject type)
		{
			string typeName = type.Name;
            foreach (ITSFileHolder fileHolder in AllFileHolders)
			{
				if (fileHolder.FileObject != null)
				{
					if (fileHolder.FileObject.TypeUsageList.GetTypeIndex(typeName) >= 0)
					{
						// The type being modified is referenced in the current sequence/type palette file.
						fileHolder.MarkAsModified();
					}
				}
			}
            mStepInsertCtrl.UpdateForChangedType(type);
		}

		public ITSFileHolder FileHolder
		{
			get
			{
				return mFileHolder;
			}
		}

		/// <summary>
		/// Builds a new list on each access; it holds the templates holder, or is empty if that
		/// holder is null.
		/// </summary>
		public List<ITSFileHolder> AllFileHolders
		{
			get
			{
				List<ITSFileHolder> tempList = new List<ITSFileHolder>();
				if (FileHolder != null)
				{
					tempList.Add(FileHolder);
                }
				return tempList;
			}
		}

        // Event for close of files
        private void ApplicationManager_SequenceFileClosing(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_SequenceFileClosingEvent e)
        {
            // If this file was selected, clear the template
            mStepInsertCtrl.FileClosed(e.@file.Id);
        }

        /// <summary>
        /// Resolves the holder for the file being edited: the templates holder if it owns that file
        /// object, otherwise the main form's lookup by file Id. Edit is refused when the file is
        /// null or no holder is found.
        /// </summary>
        private void mTemplatesViewControl_CanEditFile(EditingFileEventArgs e)
        {
            if (e.File != null)
            {
                ITSFileHolder fileHolder;
                if (e.File == FileHolder.FileObject)
                {
                    fileHolder = FileHolder;
                }
                else
                {
                    fileHolder = MainForm.GetMainForm().GetFileHolder(e.File.Id);
                }
                if (fileHolder != null)
                {
                    e.AllowEdit = fileHolder.CanEdit(false);
                    return;
                }
            }
            e.AllowEdit = false;
        }

        /// <summary>
        /// Resolves the holder the same way as CanEditFile but without its null checks, then
        /// answers with PrepareToEdit(false).
        /// </summary>
        private void mTemplatesViewControl_EditingFile(EditingFileEventArgs e)
        {
            ITSFileHolder fileHolder;
            if (e.File == FileHolder.FileObject)
            {
                fileHolder = FileHolder;
            }
            else
            {
                fileHolder = MainForm.GetMainForm().GetFileHolder(e.File.Id);
            }
            e.AllowEdit = fileHolder.PrepareToEdit(false);
        }

        /// <summary>
        /// Marks the resolved holder modified, then refreshes all views, only values when
        /// ValuesOnly is set and fully otherwise. For the templates holder this bumps the change
        /// count that RefreshViews watches.
        /// </summary>
        private void mTemplatesViewControl_FileEdited(FileEditedEventArgs e)
        {
            ITSFileHolder fileHolder;
            if (e.File == FileHolder.FileObject)
            {
                fileHolder = FileHolder;
            }
            else
            {
                fileHolder = MainForm.GetMainForm().GetFileHolder(e.File.Id);
            }

            fileHolder.MarkAsModified();
            if (e.ValuesOnly)
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ValueRefresh);
            else
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.None);
        }

        #endregion

        /// <summary>
        /// Any step type modification triggers a full refresh of all views.
        /// </summary>
        private void mStepInsertCtrl_TypesModified(EventArgs e)
        {
            MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.None);
        }

        /// <summary>
        /// The interface version discards the found/not-found result.
        /// </summary>
        void ITSDocument.GotoLocation(Locations locations) { GotoLocation(locations); }

        /// <summary>
        /// Only the first location is checked. It must name the templates file (by
        /// TSPath.PathCompare) and a property path that validates against that file, and the
        /// templates view must report that it has the location. Only then is the pane shown,
        /// templates expanded and the view asked to go there; otherwise the result is false.
        /// </summary>
        public bool GotoLocation(Locations locations)
        {
            bool found = false;
            Location location = locations[0];
            if (TSPath.PathCompare(location.FilePath, FileHolder.FilePath) == 0)
            {
                List<int> arrayIndices;
                bool locationAdjusted;
                bool isValid = PropertyObjectUtilities.ValidateLocation(FileHolder.FileObject.AsPropertyObject(), location.PropertyPath,
                    location.PropertyPathWithNames, MainForm.GetTSEngine(), out locationAdjusted, out arrayIndices);
                if (isValid && mStepInsertCtrl.TemplatesViewControl.HasLocation(locations))
                {
                    ShowPane();
                    mStepInsertCtrl.ExpandTemplates();
                    found = mStepInsertCtrl.TemplatesViewControl.GotoLocation(locations);
                }
            }
            return found;
        }

        /// <summary>
        /// Returns an empty path; only HelpID identifies this pane's help.
        /// </summary>
        public string HelpFilePath
        {
            get
            {
                return string.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9405;
            }
        }
        #endregion
	}
}
