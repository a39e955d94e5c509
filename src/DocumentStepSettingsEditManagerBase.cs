using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using DragonNet.WndPropertyPanel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// This is a skeleton class that can be derived from to provide the IEditManager implementation for your document.
	/// IEditManager is the heart of the step settings display and provides the single point of access for all commands
	/// issued by the step settings control to modify the document and the single notification source that steps in the
	/// document were modified.  Application modules can implement some of the same methods to inform the main window
	/// when a step in the document was modified but only IEditManager tells the step settings control when this occurs.
	/// The method stubs in this class and their descriptions below provide all the additional functionality of IEditManager
	/// to handle editing sequence files in SeqEdit.
	/// </summary>
	public abstract class DocumentStepSettingsEditManagerBase : IEditManager
	{
		#region Public/Protected Members
		protected MainForm mMainForm;
		protected DocumentBase mDocument;

		/// <summary>
		/// This event occurs when the selection in the StepsControl changes.  This event and SeriesEditManager exist
		/// because notification of a step selection change does not exist in any TestStand interface and we need to
		/// know when the step selection changes so we can end/restart series edits and update the property pane.
		/// </summary>
		public event System.EventHandler SelectionChanged;

		/// <summary>
		/// Debug trace hook. It produces no output.
		/// </summary>
		/// <param name="message"></param>
		[System.Diagnostics.Conditional("DEBUG")]
		protected void WriteLine(string message)
		{
		}
		#endregion

		#region Protected Members
		//////////////////////
		// Protected members.
		//////////////////////

		protected DocumentStepSettingsEditManagerBase (MainForm mainForm, DocumentBase document)
		{
			mMainForm = mainForm;
			mDocument = document;
		}
		#endregion
	
		#region Public Members
		//////////////////////
		// Public members.
		//////////////////////

		/// <summary>
		/// This method clears the cached data and refreshes the step settings control if this document is the
		/// active document of the main window.
		/// </summary>
		/// <param name="flags">A value from the RefreshInfoFlags enumeration that describes what aspects of your document
		/// have changed and therefore need updating.</param>
		public void RefreshViews(RefreshInfoFlags flags)
		{
			// Cached step data is dropped even when this document is not the active one, so a
			// later activation reads fresh values.
			ClearCachedData();

			// Only the active child window owns the shared step settings control, so refreshing it
			// for a background document would show the wrong file.
			if (MainForm.ActiveMdiChild == mDocument)
                MainForm.StepSettingsControl.RefreshContents();
		}


		protected virtual void ClearCachedData()
		{
			SelectedSteps.ClearCachedData();
		}

		#endregion

		#region Protected Members
		private void Clear()
		{
			// Clear the list
			mEditCommandList.Clear();
			// Resetting the initiating control here means the next outermost BeginEdit records a
			// new one; a stale control would route undo items into the wrong series.
			mEditCommandInitiatingControl = null;
			mEditCommandModifiedFile = false;
			mEditCommandChangedStructure = false;
			mEditCommandIncrementedChangeCount = false;
		}

		/// <summary>
		/// This is an optional method that can be used by your derived class to initialize the mSelectedStepCollection member.
		/// You can also have the derived class simply construct this object without help from this method.
		/// </summary>
		/// <param name="selectedSteps">An object that is your document's derived implementation of NationalInstruments.TestStand.TSUtils.IIndexedSelectedObjects.
		/// This object holds the set of selected steps.</param>
		protected void InitializeStepCollection(IIndexedSelectedObjects selectedSteps)
		{
			mSelectedStepCollection = new StepCollection(selectedSteps, this);
		}

		/// <summary>
		/// This is a protected member that is initialized with the StepCollection object that holds the selected steps.
		/// </summary>
		protected StepCollection mSelectedStepCollection; 
		#endregion

		#region Public Members
		/// <summary>
		/// Returns the StepCollection object that is unique to this edit manager that describes the property objects that are
		/// selected in the step settings for this file.  While the steps pane is closed an empty collection is returned.
		/// </summary>
		public StepCollection SelectedSteps
		{
            // While the steps pane is closed, callers see the shared empty collection, so counts
            // are zero and no edit context holds references to steps.
            get
            {
                if (mStepsPaneClosed)
                    return mMainForm.SelectionStateManager.EmptyStepCollection;

                return mSelectedStepCollection;
            }
        }

		public MainForm MainForm 
		{									
			get {return mMainForm;}
		}

		public DocumentBase Document
		{
			get {return mDocument;}
		}

		protected IUndoControl EditingControl 
		{									
			get {return mEditCommandInitiatingControl;}
		}

		public int BeforeEditChangeCount 
		{
			get {return mBeforeEditChangeCount;}
			
			set {mBeforeEditChangeCount = value;}
		}

		protected virtual SequenceContext GetEditContext()
		{
			object messageLog;
			// Read once so the array size and the loop agree even if the selection is consulted
			// again during the loop.
			int selectedCount = SelectedSteps.Count;
			if (selectedCount > 0)
			{
				// The steps go into one reference array so the edit context sees every selected
				// step; with no selection a context without steps is returned.
				PropertyObject propertyObject = MainForm.Engine.NewPropertyObject (PropertyValueTypes.PropValType_Reference, true, "", 0);
				propertyObject.SetNumElements(selectedCount, 0);
				for (int i = 0; i < selectedCount; ++i)
					propertyObject.SetValInterfaceByOffset(i, 0, SelectedSteps[i]);
				return MainForm.Engine.NewEditContext (propertyObject, null, out messageLog);
			}

			return MainForm.Engine.NewEditContext (null, null, out messageLog);
		}

		private EventArgs mSuspendedSelectionChangedEventArgs;
		private int mSelectionChangedEventsSuspendCount;

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			// Only the latest suspended event is kept; several changes while suspended collapse
			// into one pending notification.
			if (SelectionChangedEventsSuspended)
			{
				mSuspendedSelectionChangedEventArgs = e;
				return;
			}
			
			HandleSelectionChanged(e);
		}

		private void HandleSelectionChanged(EventArgs e)
		{
			// The series edit is restarted before listeners run, so handlers already see the new
			// selection without a series item spanning two selections.
			using (new AutoWMPaintReentrancyGuard())
			{
				SeriesEditManager.OnSelectionChanged();
				ClearCachedData();
				if (SelectionChanged != null)
					SelectionChanged(this, e);
			}
		}

		public void SuspendSelectionChangedEvents()
		{
			++mSelectionChangedEventsSuspendCount;
		}

		public void ResumeSelectionChangedEvents(bool raisePendingSelectionChangedEvent)
		{
			// Suspend and resume calls must pair; the pending event is examined only when the
			// count returns to zero.
			--mSelectionChangedEventsSuspendCount;
			
			if (!SelectionChangedEventsSuspended)
			{
				EventArgs e = mSuspendedSelectionChangedEventArgs;
				// The pending event is dropped even when it is not raised, so a later resume
				// cannot replay it.
				mSuspendedSelectionChangedEventArgs = null;
				if (raisePendingSelectionChangedEvent && e != null)
					HandleSelectionChanged(e);
			}
		}

		protected bool SelectionChangedEventsSuspended
		{
			get {return mSelectionChangedEventsSuspendCount > 0;}
		}

		protected bool IsClosed 
		{									
			get {return mClosed;}
		}

		public virtual void OnClose()
		{
			// Clear runs before the closed flag is set, so any partial edit state is dropped and
			// ReadOnly reports true afterwards.
			Clear();
			mClosed = true;
		}

		/// <summary>
		/// Called when any of the parent panes in the main window close so that the edit manager can make sure to stop
		/// any further events/connections from being made to the objects in the document.
		/// </summary>
		public void NotifyOfStepPaneCloseStateChange(bool closed)
		{
			mStepsPaneClosed = closed;
			// Opening or closing the pane changes what SelectedSteps returns, so it is treated as
			// a selection change to restart series edits and refresh caches.
			OnSelectionChanged(EventArgs.Empty);
		}

		private bool mStepsPaneClosed;
		private bool mClosed;

		/// <summary>
		/// Returns the file object that is currently opened for editing.  This corresponds to an edit context
		/// that was borrowed from the edit manager using the EditContext property.
		/// </summary>
		public PropertyObjectFile EditedFile
		{
			get
			{
				PropertyObjectFile fileObject = null;
				SequenceContext editContext = EditContext;
				if (editContext != null)
					fileObject =  editContext.SequenceFile.AsPropertyObjectFile();

				return fileObject;
			}
		}

		/// <summary>
		/// This method asks the file holder of the document to prepare the file for editing.
		/// </summary>
		/// <returns>True if the file can be edited, false otherwise.</returns>
		public bool ConfirmIsEditable()
		{
			try
			{
				// The flag stays set only for the duration of PrepareToEdit; the finally block
				// resets it even if that call throws.
				mIsConfirmingIsEditable = true;                
				return Document.FileHolder.PrepareToEdit(false);
			}
			finally
			{
				mIsConfirmingIsEditable = false;
			}
		}

		public bool IsConfirmingIsEditable
		{
			get { return mIsConfirmingIsEditable; }
		}

		// Set while ConfirmIsEditable() is running.
		private bool mIsConfirmingIsEditable = false;

		/// <summary>
		/// Tries to navigate to the location by relaying the call down to the StepSettingsControl.
		/// If the GotoLocation is successful it will return true and the location type, else it will return false.
		/// </summary>
		/// <param name="rootObject">The TestStand object that the <i>propertyPath</i> is relative to</param>
		/// <param name="locations">The locations information associated with the object being searched for</param>
		/// <param name="locationType">The location type found by the StepSettingsControl, else StepSettingsLocationTypes.None.</param>
		/// <returns></returns>
		public bool GotoLocation(PropertyObject rootObject, Locations locations, out StepSettingsCtrl.StepSettingsLocationTypes locationType)
		{
			bool relaySuccessful = false;
			bool gotoSuccessful = false;
			Step step = null;

			SequenceFile file = null;
			SequenceContext context = null;
			locationType = StepSettingsCtrl.StepSettingsLocationTypes.None;

			// Only the first location is used; a root of any other kind leaves the file null and
			// the method returns false.
			if (locations[0].Kind == LocationKinds.LK_Sequence)  
			{
				file = (SequenceFile) rootObject;
			}
			else if (locations[0].Kind == LocationKinds.LK_Main)  
			{
				context = (SequenceContext) rootObject;
				file = context.SequenceFile;
			}

			if ((file != null) && (file.SequenceNameExists(locations[0].SequenceName)))
			{
				Sequence sequence = file.GetSequenceByName(locations[0].SequenceName);
				step = MiscUtil.GetStepFromLocation(sequence, locations[0]);

                // Both the step and the property path must resolve before the path is turned into
                // a location relative to the step.
                relaySuccessful = (step != null) && rootObject.Exists(locations[0].PropertyPath, 0);
				if (relaySuccessful)
				{
					PropertyObject propertyObject = rootObject.GetPropertyObject(locations[0].PropertyPath, 0);

					string objectName = null;
					try
					{
						objectName = propertyObject.GetLocation(step.AsPropertyObject());
					}
					catch (COMException)
					{
						// At this point we're not sure why TestStand couldn't retrieve the location.
					}

					if (objectName != null)
					{
						// Calls into the StepSettingsControl for GotoLocation.
						gotoSuccessful = MainForm.StepSettingsControl.GotoLocation(objectName, locations, out locationType);
					}
				}
            }

			if (gotoSuccessful)
				locations.LocationFound = true;

			return gotoSuccessful;
		}
		#endregion

		#region Undo/Redo Support
		//////////////////
		// Undo/Redo support
		//////////////////
		//
		// Each edit command executed by the step settings between BeginEdit() and the matching EndEdit() is recorded.
		// When the outermost EndEdit() completes and the file was modified, one StepSettingsUndoItem holding the
		// recorded edit commands is created and either posted to the TestStand undo stack or, during a series edit,
		// handed to the SeriesEditManager so that a series of edits from one control forms a single undo item.
		//

		#region Fields
		/// <summary>
		/// A member used to track the accumulative edits performed between BeginEdit and EndEdit to be passed to AddUndoItem
		/// </summary>
		private ArrayList mEditCommandList = new ArrayList();

		/// <summary>
		/// A member variable that holds the control that began the current edit.
		/// </summary>
		private IUndoControl mEditCommandInitiatingControl;

		/// <summary>
		/// A member variable used to track whether we need to add an undo/redo item after an EndEdit command occurs.
		/// </summary>
		private bool mEditCommandModifiedFile;

		/// <summary>
		/// A member variable used to track whether an edit command of the current edit changed the structure of the file.
		/// </summary>
		private bool mEditCommandChangedStructure;

		/// <summary>
		/// A member variable used to track whether an edit command of the current edit incremented the ChangeCount.
		/// </summary>
		private bool mEditCommandIncrementedChangeCount;

		/// <summary>
		/// A member variable used to hold the pre-edit change count of the file.
		/// </summary>
		private int mBeforeEditChangeCount;

		/// <summary>
		/// A member variable used to track whether the undo item added by inserting a step should append the edits
		/// to the step.
		/// </summary>
		private bool mAppendingEditsForInsertStep;

		/// <summary>
		/// A member variable used to track the number of nested BeginEdit calls, used in conjunction
		/// with EndEdit.  mEditLevel=0 is during edit=false, and mEditLevel>0 is during edit=true.
		/// </summary>
		private int mEditLevel;

		/// <summary>
		/// This method creates the undo item for the edit commands of the current edit, including a back link to this
		/// edit manager (required for the undo and redo item to be able to execute its Undo() or Redo() method
		/// properly), and pushes it.
		/// </summary>
		private void AddUndoItem()
		{
			ITSFileHolder fileHolder = Document.FileHolder;
			// A copy is taken because Clear empties the live list right after EndEdit, while the
			// undo item keeps using its list.
			ArrayList editCommandList = new ArrayList(mEditCommandList);
			int beforeEditChangeCount = mBeforeEditChangeCount;
            int afterEditChangeCount;
			// If no command bumped the change count, the file is marked modified here so the
			// after-count differs from the before-count recorded in BeginEdit.
			if (!mEditCommandIncrementedChangeCount)
				fileHolder.MarkAsModified();
			afterEditChangeCount = fileHolder.FileObject.ChangeCount;
			ISelectedObjects selectedObjects;
			// Edits appended to an inserted step carry no selection, since they are merged into
			// the insert item and must not restore a selection of their own.
			if (mAppendingEditsForInsertStep)
				selectedObjects = new EmptySelectedObjects();
			else
				selectedObjects = new LookupStringsSelectedStepsClone(SelectedSteps);
			StepSettingsUndoItem undoItem = new StepSettingsUndoItem(this, beforeEditChangeCount, afterEditChangeCount, mEditCommandInitiatingControl, editCommandList, mEditCommandChangedStructure, selectedObjects);
			PushUndoItem(undoItem);
		}

		/// <summary>
		/// This method hands the undo item to the SeriesEditManager during a series edit of the initiating control,
		/// otherwise it posts the undo item to the TestStand undo stack.
		/// </summary>
		private void PushUndoItem(StepSettingsUndoItem undoItem)
		{
			// Membership is checked against the control that began the outermost edit, not the
			// control executing the current command.
			if (SeriesEditManager.InSeriesEdit(mEditCommandInitiatingControl))
				SeriesEditManager.PushUndoItem(mEditCommandInitiatingControl, undoItem);
			else
				MainForm.Engine.PostUIMessage(null, null, UIMessageCodes.UI_MSG_PUSH_UNDO_ITEM, 0.0, null, undoItem, true);
		}
		#endregion

		#region IEditManager Members
		public void BeginUndoOrRedoCommand(bool _undo)
		{
		}

		/// <summary>
		/// Refreshes all views of the file.
		/// </summary>
		public void RefreshAllViews()
		{
			RefreshFileViewsAfterEdit(true, true);
		}

		private void RefreshFileViewsAfterEdit(bool refreshStepSettings, bool editChangedStructure)
		{
			// Passing this edit manager as the source skips refreshing the step settings that made
			// the edit; a null source refreshes them too.
			object sourceObject = refreshStepSettings ? null : this;
			RefreshInfoFlags flags = editChangedStructure ? RefreshInfoFlags.RIF_All : RefreshInfoFlags.RIF_RefreshValue;
			
			MainForm.RefreshViewsWithThisFile(FileHolder.FileObject, sourceObject, flags);

			// This call updates any views of the file
			if (SelectedSteps.Count > 1)
				MainForm.RefreshViewsWithThisFile(FileHolder.FileObject, this, RefreshInfoFlags.RIF_StepsNavigator | RefreshInfoFlags.RIF_StepProperties);
		}

		public void EndUndoOrRedoCommand(StepSettingsUndoItem undoItem, bool refreshEnabled)
		{
			ClearCachedData();

			if (refreshEnabled)
				RefreshFileViewsAfterEdit(true, undoItem.ChangedStructure);
		}

		/// <summary>
		/// Used by this sample document type to know if we are undoing or redoing, in order to notify the
		/// main window so that it can update the edit toolbar.
		/// </summary>
		public bool ExecutingUndoOrRedo
		{
			get
			{
				return 
					Document.UndoStack?.InUndo == true
					|| Document.UndoStack?.InRedo == true;
			}
		}

		/// <summary>
		/// Used by this sample document type to know if we are undoing or redoing, in order to notify the
		/// main window so that it can update the edit toolbar.
		/// </summary>
		public bool ExecutingUndo
		{
			get
			{
				bool result = ( Document.UndoStack?.InUndo == true );

				return result;
			}
		}
		/// <summary>
		/// Evaluates whether our document supports read-only views and if so whether this view is currently read-only.
		/// </summary>
		protected virtual bool GetIsReadOnly() 
		{
			// If we don't have a file yet or it can't be edited then we're read-only.
			return Document.FileHolder == null || !Document.FileHolder.CanEdit(false);
		}

		/// <summary>
		/// Returns true if the edit manager is closed or the document can't be edited.
		/// Derived Edit Managers can override GetIsReadOnly to change this.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				if (IsClosed)
					return true;
				
				return GetIsReadOnly();
			}
		}

		public void BeginSeriesEdit(IUndoControl control)
		{
			BeginSeriesEdit(control, SeriesEditType.SimpleValueChange);
		}

		public void BeginSeriesEdit(IUndoControl control, SeriesEditType seriesEditType)
		{
			SeriesEditManager.BeginSeriesEdit(control, seriesEditType);
		}

		public void EndSeriesEdit(IUndoControl control)
		{
			SeriesEditManager.EndSeriesEdit(control);
		}

		public bool RevertSeriesEdit(IUndoControl control)
		{
			return SeriesEditManager.RevertSeriesEdit(control);
		}

		/// <summary>
		/// Begins an edit whose edits are appended to the undo item of the inserted step
		/// </summary>
		/// <returns>true if the edit could begin, false otherwise</returns>
		public bool BeginAppendingEditsForInsertStep()
		{
			return BeginEdit();
		}

		/// <summary>
		/// Ends the current edit and aggregates the undo items it added with the undo item of the inserted step
		/// </summary>
		public void EndAppendingEditsForInsertStep()
		{
			// The count is taken before EndEdit so the difference tells how many items this edit
			// pushed; one is added to include the insert step item below them.
			int undoItemCountBeforeFile = Document.UndoStack.UndoItems.Count;
			mAppendingEditsForInsertStep = true;
			EndEdit();
			mAppendingEditsForInsertStep = false;

			int undoItemCountAfterFile = Document.UndoStack.UndoItems.Count;
			// Example: 5 items before and 6 after merge the top 2, the new edit item and the
			// insert step item.
			Document.UndoStack.AggregateTopUndoItems(undoItemCountAfterFile - undoItemCountBeforeFile + 1, String.Empty, null, null);
		}

		private bool BeginEdit()
		{
			bool success = !ReadOnly;
			// Editability is confirmed and the change count captured only on the outermost call;
			// nested calls just raise the level.
			if (success  &&  mEditLevel == 0)
			{
				success = ConfirmIsEditable();
				if (success)
				{
					mBeforeEditChangeCount = Document.FileHolder.FileObject.ChangeCount;
				}
			}
			if (success)
				++mEditLevel;
			return success;
		}

		public bool BeginEdit(IUndoControl initiatingControl)
		{
			bool success = BeginEdit();

			// Level 1 means this call was the outermost one, so only that caller becomes the
			// initiating control.
			if (success  &&  mEditLevel == 1)
				mEditCommandInitiatingControl = initiatingControl;

			return success;
		}

		public bool InEdit
		{
			get {return mEditLevel > 0;}
		}

		public bool ExecuteCommand(ICommand editCommand, COMExceptionHandlingOption exceptionHandlingOption, out COMException exception)
		{
			exception = null;
			bool success = false;
			bool executed = false;
			try
			{
				// A command that returns false still counts as executed and is recorded, but does
				// not mark the file as modified.
				success = editCommand.Do();
				if (success)
				{
					mEditCommandModifiedFile = true;
					mEditCommandChangedStructure |= editCommand.ChangesStructure;
					mEditCommandIncrementedChangeCount |= editCommand.IncrementsChangeCount;
				}
				// Set only after Do returns, so a command that threw is never recorded for undo.
				executed = true;
			}
			catch (COMException ex)
			{
				switch (exceptionHandlingOption)
				{
					case COMExceptionHandlingOption.Display:
						MiscUtil.DisplayException(MainForm.Engine, ex);
						break;
					case COMExceptionHandlingOption.ReturnToCaller:
						exception = ex;
						break;
					case COMExceptionHandlingOption.Ignore:
						break;
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (executed)
					mEditCommandList.Add(editCommand);
			}

			return success;
		}

		public virtual void EndEdit()
		{
			// Extra EndEdit calls at level zero are ignored, so the level never goes negative.
			if (mEditLevel > 0)
			{
				--mEditLevel;
				if (mEditLevel == 0)
				{
					if (mEditCommandModifiedFile)
					{
						WriteLine("EndEdit: Modified file, calling AddUndoItem and RefreshFileViewsAfterEdit");
						AddUndoItem();
						// Refresh follows AddUndoItem so that the change count it marks is already
						// in place when views redraw.
						RefreshFileViewsAfterEdit(false, mEditCommandChangedStructure);
						WriteLine("EndEdit: Done with AddUndoItem and RefreshFileViewsAfterEdit");
						WriteLine("**************");
					}
					// State is cleared at the outermost end whether or not the file changed, so
					// the next edit starts empty.
					Clear();
				}
			}
		}

		public SequenceContext EditContext
		{									
			get {return GetEditContext();}
		}

		public ITSFileHolder FileHolder
		{									
			get { return Document.FileHolder; }
		}
		#endregion


		#endregion
	}
}
