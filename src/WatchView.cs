using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSDotNetControls;
using NationalInstruments.TestStand.TSUtils;

using Infragistics.Win.UltraWinDock;

using DragonNet;
using DragonNet.WndPropertyPanel;

namespace SeqEdit
{
	public class WatchView : SeqEditExecutionVariablesView
	{
		#region Watch Expression Support

		// Clipboard format for watch expressions.
		public const string WatchExpressionClipboardFormat = "SeqEditor Watch Expression";
		// This string is used to identify an expression that gets deemed to have a 'Custom' numeric format.
		public const string CustomNumericFormat = "Custom Item";
		public const string InvalidNumericFormat = "Invalid Item";
		// Container keys.
		public const string ContainerExpression = "Expression";
		public const string ContainerExecution = "Execution";
		public const string ContainerBreakpointType = "BreakpointType";
		public const string ContainerClientSequenceFilePath = "ClientSequenceFile";
		public const string ContainerSequenceFilePath = "SequenceFile";
		public const string ContainerSequenceName = "Sequence";
		public const string ContainerUseScopingContext = "UseScopingContext";
		public const string ContainerNumericFormat = "NumericFormat";

		// Option and flag values passed to the engine.
		private const int SetValueOptions = 0x1;
		private const int ReadOnlyEditFlag = 0x20000;
		private const int WatchMatchBaseFlags = 0x1;
		private const int WatchMatchContextFlags = 0xE;
		private const int SerializeObjectsOptions = 0x1;
		private const int CoerceValueOptions = 0x311F8;
		private const int CloneValueOptions = unchecked((int)0xA8008000);
		private const int CloneForDialogOptions = 0x28008000;
		private const int NumericFormattedValueOptions = 0x1000;
		private const int DefaultFormattedValueOptions = 0x301F8;
		private const int CompareValueOptions = 0x2400;
		private const int ReadOnlyPropertyFlag = 0x1;
		private const int NotEditablePropertyFlag = 0x40;
		private const int InArrayPropertyFlag = 0x1000000;
		private const int PropertiesDialogOptions = 0xC;
		private const int PropertiesDialogValueModified = 0x8;
		private const int NumericFormatDialogEnableDefault = 0x1;
		private const int SetTypeNotSupportedErrorCode = -17306;
		private const int EvaluationContextNotAvailableErrorCode = -17316;
		private const int MemoryProtection = 2;

		#region DATA MEMBERS
		private int mThreadId;
		private int mCallStackDepth;
		private int mWatchChangeCount;
		private int mStepExecutionCount;

		private bool mShowAllWatches;

		private PropertyObject mWatchArray;
		private WatchExpressions mWatches;
		private List<WatchEvaluator> mWatchEvaluators;
		private NationalInstruments.TestStand.Interop.API.SequenceContext mValidContext;
		private bool mContextChangedAtBreak;
		private List<FrameExpandedState> mExpandedStates;
		private System.ComponentModel.IContainer components;
		private AxExecutionViewMgr mExecutionViewManager;
		private _ExecutionViewMgrEvents_TraceEventHandler mTraceHandler;
		private _ExecutionViewMgrEvents_ContextChangedEventHandler mContextChangedHandler;
		private _ExecutionViewMgrEvents_RunStateChangedEventHandler mRunStateChangedHandler;

		[Flags]
		public enum InsertOptions
		{
			Nothing = 0,
			DoNotRebuild = 0x0000001,
		}

		private enum WatchColumns
		{
			ExpressionColumn = 0,
			ValueColumn = 1,
			TypeColumn = 2,
			BreakpointColumn = 3,
			AttachedColumn = 4,
		}

		[Flags]
		public enum WatchViewState : ushort
		{
			Normal = 0,
			Rebuild = 0x01,
			OnTrace = 0x02,
			OnBreak = 0x04,
			OnContextChanged = 0x10,
			OnStackFrameChanged = 0x20,
			OnExecutionTerminated = 0x40,
			OnRun = 0x80,
		}

		#region cached data
		private PropertyObject mDummyCachedObject;
		public bool mIsRefreshing;
		public PropertyObject DummyCachedObject
		{
			get { return mDummyCachedObject; }
		}
		#endregion
		#endregion

		public WatchView()
			: base(new VariablesViewColumn[]
			{
				new WatchExpressionColumn(),
				new WatchValueColumn(),
				new WatchTypeColumn(),
				new WatchBreakpointColumn(),
				new WatchAttachedColumn(),
			}, MainForm.GetMainForm(), (PropertyObject)null, new ExecutionFileHolder(null))
		{
			InitializeComponent();

			WndPropertyPanel.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			WndPropertyPanel.ReadOnly = true;
			// ReadOnly stays true until RefreshView sees a paused execution. ExecutionPaused is
			// derived from this flag.
			CallGCOnRebuild = false;

			(GetColumn((int)WatchColumns.ExpressionColumn) as WatchExpressionColumn).WatchView = this;
			(GetColumn((int)WatchColumns.ValueColumn) as WatchValueColumn).WatchView = this;
			(GetColumn((int)WatchColumns.TypeColumn) as WatchTypeColumn).WatchView = this;
			(GetColumn((int)WatchColumns.BreakpointColumn) as WatchBreakpointColumn).WatchView = this;
			(GetColumn((int)WatchColumns.AttachedColumn) as WatchAttachedColumn).WatchView = this;

			mExpandedStates = new List<FrameExpandedState>();

			// Without an engine, no arrays, evaluators or handlers exist, and the view cannot
			// connect or rebuild.
			if (Engine != null)
			{
				// This shared empty container stands in for child objects whenever no evaluation
				// context is available.
				mDummyCachedObject = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
				mWatchArray = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
				mWatchEvaluators = new List<WatchEvaluator>();
				mTraceHandler = new _ExecutionViewMgrEvents_TraceEventHandler(this.executionViewManager_Trace);
				mContextChangedHandler = new _ExecutionViewMgrEvents_ContextChangedEventHandler(this.executionViewManager_ContextChanged);
				mRunStateChangedHandler = new _ExecutionViewMgrEvents_RunStateChangedEventHandler(this.executionViewManager_RunStateChanged);
				// The view holds the (empty) watch array from the start, so a refresh before the
				// first rebuild finds a root to read its expanded state from.
				SetRoot(mWatchArray);
			}
			SupportUndo = false;
		}

		protected override void OnWndPropertyPanelDoubleClick()
		{
			// Double-click acts only while paused. The insertion line inserts a new watch, and a
			// single top-level watch row opens its editor when a context exists.
			if (!WndPropertyPanel.ReadOnly)
			{
				WatchExpressionData data = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
				bool multipleRowsSelected = SelectedRows.MultipleRowsSelected;
				bool bCanAccessPropertyObjects = CanAccessPropertyObjects;
				if (data != null)
				{
					if (data.IsInsertionLine)
					{
						DoInsert(this, EventArgs.Empty);
					}
					else if ((!(data.IsSubProperty)) && bCanAccessPropertyObjects && (!multipleRowsSelected))
					{
						DoEdit(this, EventArgs.Empty);
					}
				}
			}
		}

		protected override void WndPropertyPanel_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DoItemDrag();
			}
		}

		#region Properties

		/// <summary>
		/// Boolean that specifies whether this watch view is connected to an execution
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return mExecutionViewManager != null;
			}
		}

		/// <summary>
		/// Boolean that specifies whether this watch view has paused execution to allow some user access
		/// </summary>
		public bool ExecutionPaused
		{
			get
			{
				// The panel is editable only while RefreshView sees a paused execution, so
				// editability doubles as the pause state.
				return !WndPropertyPanel.ReadOnly;
			}
		}

		public bool CanAccessPropertyObjects
		{
			get
			{
				return mValidContext != null;
			}
		}

		/// <summary>
		/// Gets and Sets the evaluation context that is used for watch expression evaluation
		/// </summary>
		public NationalInstruments.TestStand.Interop.API.SequenceContext EvaluationContext
		{
			get
			{
				return mValidContext;
			}
			set
			{
				mValidContext = value;
			}
		}

		/// <summary>
		/// Returns the sequence file that is active in the client. May be null if no client file is executing
		/// </summary>
		public SequenceFile ClientFile
		{
			get
			{
				// Any failure while getting the file is reported as no client file.
				if ((mExecutionViewManager == null) || (mExecutionViewManager.Execution == null)) return null;

				try
				{
					return mExecutionViewManager.Execution.GetSequenceFile();
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Refreshes the data values of all the watch expressions (and expands child expressions if necessary) and then refreshes the view.
		/// </summary>
		/// <param name="options">Options for the RefreshView. bitwise | in some combinations of flags.</param>
		#region RefreshView
		public void RefreshView(WatchViewState options)
		{
			try
			{
				mIsRefreshing = true;
			
				// Save the expanded state
				// Skip this if we -do- have focus. If we're not in special scrollbar mode then this will screw up the mouseUp
				// code because it uses the PropertyItem from the DragNet.Data saved in the listviewitem.Tag. If it gets rebuilt
				// then it won't match the data added to the ListView and the ExpandingChanged event will never be fired for the mouseUp checking.
				if ((options & (WatchViewState.OnTrace | WatchViewState.OnBreak)) == 0)
				{
					VariablesViewNet.ExpandedState expand = this.GetExpandedState();
					if (expand.Children.Count > 1)
					{
						SaveExpandedState(expand, EvaluationContext);
					}
				}

				// Only a paused execution supplies a context and makes the panel editable.
				if ((mExecutionViewManager != null) && (mExecutionViewManager.RunState == ExecutionRunStates.ExecRunState_Paused))
				{
					EvaluationContext = mExecutionViewManager.SequenceContext;
					WndPropertyPanel.ReadOnly = false;
					Enabled = true;
				}
				// This case happens when a TestStand Event Monitor is attached to a client that's not paused.
				else if ((mExecutionViewManager != null) && (mExecutionViewManager.RunState == ExecutionRunStates.ExecRunState_Running))
				{
					WndPropertyPanel.ReadOnly = true;
					Enabled = true;
				}
				else
				{
					EvaluationContext = null;
					WndPropertyPanel.ReadOnly = true;
					Enabled = false;
				}

				// If This wasn't a needed run-state refresh then refresh the whole watch view.
				if ((options & WatchViewState.OnRun) == 0)
				{
					bool currentValueChanged = false;

					// AutoUpdate will freeze the window until it is disposed. We need this to prevent flicker & improve performance.
					#region WndPropertyPanel.AutoUpdate
					using (new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
					{
						// On termination, evaluators drop their values so the objects can be
						// released. The early return still runs the finally block, but skips the
						// breakpoint icon update and the context clearing below.
						if ((options & WatchViewState.OnExecutionTerminated) != 0)
						{

							foreach (WatchEvaluator value in mWatchEvaluators)
							{
								value.ReleaseValues();
							}
							((DockablePaneBase)MainForm.GetMainForm().dockManager.PaneFromControl(MainForm.GetMainForm().mWatchViewCtrl)).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\watch.ico";
							return;
						}

						bool fullRefresh = ((options & WatchViewState.Rebuild) != 0);
						bool itemValueChangeCheck = ((options & (WatchViewState.OnTrace | WatchViewState.OnBreak)) != 0);
						bool valueChanged = false;

						// The engine's change count also covers edits made to the watch set
						// outside this view, so a new count forces a full rebuild.
						int updateChangeCount = Engine.GetWatchExpressionsChangeCount();
						if (mWatchChangeCount != updateChangeCount)
						{
							mWatchChangeCount = updateChangeCount;
							fullRefresh = true;
						}

						if (EvaluationContext != null)
						{
							// A new thread or stack depth means a different frame, so values are
							// re-evaluated and highlighted.
							if ((mCallStackDepth != EvaluationContext.CallStackDepth) || (mThreadId != EvaluationContext.Thread.Id))
							{
								bool contextChanged = ((options & WatchViewState.OnContextChanged) != 0);

								// Don't full refresh if the ContextChanged event occurs while execution is paused on a breakpoint.
								// This will occur when the Show Frame command is used.  It is bad to do a full refresh while execution
								// is paused, because the display will get messed up until the execution resumes.  So, if the ContextChanged
								// event occurs while there is a breakpoint hit, clear the cached thread id and stack depth and
								// set mContextChangedAtBreak to true.  This will cause a full refresh when the execution resumes.
								if (contextChanged && ExecutionPaused)
								{
									mContextChangedAtBreak = true;
									// Update the data values because something on the stack might have changed.
									currentValueChanged = true;
								}
								else
								{
									mCallStackDepth = EvaluationContext.CallStackDepth;
									mThreadId = EvaluationContext.Thread.Id;
								}
								valueChanged = true;
							}
							// Since this code is only entered when the other watch refresh (callstackdepth and threadid check)
							// isn't entered, fullRefresh has to make sure to be set.
							else if (mContextChangedAtBreak && mCallStackDepth == EvaluationContext.CallStackDepth && mThreadId == EvaluationContext.Thread.Id)
							{
								fullRefresh = true;
								valueChanged = false;
								mContextChangedAtBreak = false;
								currentValueChanged = true;
							}

							// Value-change highlighting after a trace or break is refreshed only
							// when at least one step ran, or when the frame moved.
							int numStepsExecuted = EvaluationContext.NumStepsExecuted;
							if (itemValueChangeCheck && ((mStepExecutionCount != numStepsExecuted) || valueChanged))
							{
								currentValueChanged = true;
								mStepExecutionCount = numStepsExecuted;
							}
						}

						// A rebuild resets scrolling, so the position is saved here and restored
						// after the update.
						Point scrollpos = WndPropertyPanel.ScrollPosition;
						if (fullRefresh || valueChanged)
						{
							Rebuild();

							// Restore the expanded state (of the Watch value, etc trees)
							WatchViewExpandedState expand = GetExpandedState(EvaluationContext) as WatchViewExpandedState;
							base.RestoreExpandedState(expand);
							RestoreSelectionState(expand.Selection);

							// Update all the changed flag to get the color changes right.
							UpdateAllData(currentValueChanged);
						}
						else if (EvaluationContext != null) // we don't need a full refresh
						{
							#region WndPropertyPanel.AutoFreezeUpdate
							// Show updated values, without having to do a full refresh -- just refreshing the values.
							using (new WndPropertyPanel.AutoFreezeUpdate(WndPropertyPanel))
							{
								// All watches are evaluated before any data is updated, so each
								// comparison sees values from the same stop.
								foreach (WatchEvaluator evaluator in mWatchEvaluators)
								{
									evaluator.Evaluate(EvaluationContext, false);
								}
							
								foreach (WatchEvaluator evaluator in mWatchEvaluators)
								{
									evaluator.UpdateData(false, currentValueChanged);
								}
							}
							#endregion
						}
						WndPropertyPanel.ScrollPosition = scrollpos;
					}
					#endregion

					#region update breakpoint state display

					// The pane icon shows a breakpoint when any top-level watch has triggered in
					// the current context.
					int recordCount = (Root as VariablesViewData).GetNumChildren();
					bool breakpointTriggered = false;
					for (int i = 0; i < recordCount; ++i)
					{
						WatchExpressionData record = (Root as VariablesViewData).GetChild(i) as WatchExpressionData;
						if (!record.IsInsertionLine
							&& !record.IsSubProperty
							&& record.Evaluator.WatchExpression != null
							&& (record.VariablesViewControl as WatchView).EvaluationContext != null
							&& record.Evaluator.WatchExpression.BreakpointTriggered((record.VariablesViewControl as WatchView).EvaluationContext)
							)
						{
							breakpointTriggered = true;	
						}
					}

					if ( breakpointTriggered
						&& (string)((DockablePaneBase)MainForm.GetMainForm().dockManager.PaneFromControl(MainForm.GetMainForm().mWatchViewCtrl)).Settings.Appearance.Image != "StepBreakpoint.ico" )
					{
						((DockablePaneBase)MainForm.GetMainForm().dockManager.PaneFromControl(MainForm.GetMainForm().mWatchViewCtrl)).Settings.Appearance.Image = "StepBreakpoint.ico";
					}
					else if ( !breakpointTriggered
						&& (string)((DockablePaneBase)MainForm.GetMainForm().dockManager.PaneFromControl(MainForm.GetMainForm().mWatchViewCtrl)).Settings.Appearance.Image != "NI_SequenceEditor\\DockingPanes\\watch.ico" )
					{
						((DockablePaneBase)MainForm.GetMainForm().dockManager.PaneFromControl(MainForm.GetMainForm().mWatchViewCtrl)).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\watch.ico";
					}

					#endregion
				}

				// While running, the context is cleared after use, so no cell reads runtime
				// objects until the next pause.
				if ((mExecutionViewManager != null) && (mExecutionViewManager.RunState == ExecutionRunStates.ExecRunState_Running))
				{
					EvaluationContext = null;
				}
			}
			finally
			{
				// The flag is always reset, even on early return or an exception, because
				// GetEvaluatedData depends on it.
				mIsRefreshing = false;
			}
			
			// The other views are refreshed only while paused and only after the flag is cleared.
			if (ExecutionPaused)
			{
				MainForm.GetMainForm().RefreshAllViews(MainForm.GetMainForm().mWatchViewCtrl, RefreshInfoFlags.None);
			}
		}    // end RefreshView

		/// <summary>
		/// Called by the refresh watch process that updates the value change flags and compare old/new values.
		/// </summary>
		/// <param name="checkCurrentValueAgainstOldValue">Value change flag check</param>
		public void UpdateAllData(bool checkCurrentValueAgainstOldValue)
		{
			using (new WndPropertyPanel.AutoFreezeUpdate(WndPropertyPanel))
			{
				foreach (WatchEvaluator evaluator in mWatchEvaluators)
				{
					evaluator.UpdateData(false, checkCurrentValueAgainstOldValue);
				}
			}
		}

		/// <summary>
		/// Completely rebuilds the watch view data from the Engine. Used after a watch expression is removed/added and we need to redo the entire watch view.
		/// </summary>
		public override void Rebuild()
		{
			// When not showing all watches, the current context is passed with
			// WatchMatchContextFlags, so only watches matching that context are returned.
			SequenceContext ctxScope = null;
			int flags = WatchMatchBaseFlags;

			// Specify the scoping context if only watch expressions for the current sequence should be shown
			if (!mShowAllWatches)
			{
				ctxScope = EvaluationContext;
				flags |= WatchMatchContextFlags;
			}
			mWatches = Engine.GetWatchExpressions(ClientFile, ctxScope, flags);
			// Evaluators are recreated by CreateData during base.Rebuild, so the list is cleared
			// before it.
			mWatchEvaluators.Clear();
			// Resizing to zero first drops every old element before the array is refilled from the
			// new watch set.
			mWatchArray.SetNumElements(0, 0);
			mWatchArray.SetNumElements(mWatches.Count, 0);
			int i = 0;
			foreach (PropertyObject prop in mWatches)
			{
				mWatchArray.SetPropertyObjectByOffset(i++, 0, prop);
			}
			SetRoot(mWatchArray);
			base.Rebuild();
		}

		/// <summary>
		/// Handles refreshing the watch view on a run state change
		/// </summary>
		/// <param name="newRunState">The new run state that was just entered</param>
		protected void UpdateRunState(ExecutionRunStates newRunState)
		{
			try
			{
				switch (newRunState)
				{
					case ExecutionRunStates.ExecRunState_Running:
						RefreshView(WatchViewState.OnRun);
						break;
					case ExecutionRunStates.ExecRunState_Paused:
						RefreshView(WatchViewState.OnBreak);
						break;
					case ExecutionRunStates.ExecRunState_Stopped:
						RefreshView(WatchViewState.OnExecutionTerminated);
						break;
				}
			}
			catch (Exception e)
			{
				MainForm.DisplayException(e);
			}
		}

		/// <summary>
		/// Connects the watch view to an execution view mgr so we can receive events from the execution view mgr.
		/// </summary>
		/// <param name="executionViewManager">The execution view manager used to connect</param>
		public void ConnectManager(AxExecutionViewMgr executionViewManager)
		{
			mExecutionViewManager = executionViewManager;
			mExecutionViewManager.Trace += mTraceHandler;
			mExecutionViewManager.ContextChanged += mContextChangedHandler;
			mExecutionViewManager.RunStateChanged += mRunStateChangedHandler;

			// The current run state is applied at once instead of waiting for the next run-state
			// event.
			UpdateRunState(mExecutionViewManager.RunState);
		}

		/// <summary>
		/// Disconnects the watch view from an execution view mgr when execution is terminated.
		/// </summary>
		public void ClearConnections()
		{
			// The handlers are detached before the manager reference is dropped, so no event
			// reaches a view that has no manager.
			mExecutionViewManager.Trace -= mTraceHandler;
			mExecutionViewManager.ContextChanged -= mContextChangedHandler;
			mExecutionViewManager.RunStateChanged -= mRunStateChangedHandler;
			mExecutionViewManager = null;
			// The tree is emptied before the terminated refresh, so the refresh does not evaluate
			// stale watches.
			mWatchArray.SetNumElements(0, 0);
			SetRoot(mWatchArray);
			RefreshView(WatchViewState.OnExecutionTerminated);
			base.Rebuild();

			// Resetting the cached count, depth and thread id makes the next comparison in
			// RefreshView differ, which forces a rebuild unless the engine reports -1.
			mWatchChangeCount = -1;
			mCallStackDepth = -1;
			mThreadId = -1;
		}

		/// <summary>
		/// Creates a new watch expression from an expression that is passed in
		/// or by popping up the configure watch expression dialog. The watch expression is inserted BEFORE the insertBefore watch
		/// </summary>
		/// <param name="insertBefore">The watch expression that the new watch should be inseted before.</param>
		/// <param name="newExpression">The expression of the new watch. If empty, the configuration dialog is shown instead.</param>
		/// <param name="options">DoNotRebuild skips evaluating the new watch and refreshing the view.</param>
		public void InsertNewWatch(WatchExpression insertBefore, string newExpression, InsertOptions options)
		{
			// The watch is created first. If the configuration dialog is then cancelled, it is
			// removed again.
			WatchExpression newWatch = mWatches.Insert(insertBefore, ClientFile, true);
			int flags = 0;
			if (!Engine.CurrentUserHasPrivilege("EditRuntimeVariables"))
			{
				flags = ReadOnlyEditFlag;
			}

			// A non-empty expression is used as given and skips the dialog.
			if (newExpression != string.Empty)
			{
				newWatch.Expression = newExpression;
			}
			else if (!newWatch.DisplayConfigurationDialog("", EvaluationContext, flags))
			{
				mWatches.Remove(newWatch);
			}
			if ((options & InsertOptions.DoNotRebuild) == 0)
			{
				if (newWatch.Expression != string.Empty)
				{
					// Evaluation errors are ignored here. The row shows them when the view
					// evaluates the watch during refresh.
					try
					{
						newWatch.Evaluate(EvaluationContext, 0);
					}
					catch (Exception) { }
				}
				RefreshView(WatchViewState.Normal);
				SelectWatchInPanel(newWatch);
			}
		}

		private void SelectWatchInPanel( WatchExpression watch )
		{
			WndPropertyPanel.SelectedRows.Clear();
			Data rootData = mWndPropertyPanel.RootObject;
			// All top-level rows are scanned. Each row whose identifier matches the watch's unique
			// id is highlighted and focused.
			for (int i = 0; i < rootData.GetNumChildren(); ++i)
			{
				Data currentChildData = rootData.GetChild(i);
				if (currentChildData.Identifier == watch.UniqueWatchId)
				{
					WndPropertyPanel.SelectedRows.SetRowHilite(currentChildData.GetRow(), true, false);
					WndPropertyPanel.FocusCellRow = currentChildData.GetRow();
				}
			}
		}

		public void InsertWatchRange(WatchExpression insertBefore, PropertyObject[] objects)
		{
			WatchExpression newWatch = null;
			foreach (PropertyObject obj in objects)
			{
				// Each object is inserted before the same watch, so the pasted watches keep their
				// clipboard order.
				newWatch = mWatches.Insert(insertBefore, ClientFile, true);
				ConvertWatchObjectToWatchExpression(obj, ref newWatch);
				try
				{
					newWatch.Evaluate(EvaluationContext, 0);
				}
				catch (Exception) { }
			}
			RefreshView(WatchViewState.Normal);
		}

		/// <summary>
		/// Converts a watch expression to a PropertyObject serializable format
		/// </summary>
		/// <param name="watch">The watch expression to convert</param>
		/// <returns>The PropertyObject container that serializes the watch expression</returns>
		public PropertyObject ConvertWatchExpressionToWatchObject(WatchExpression watch)
		{
			PropertyObject watchObject = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
			watchObject.SetValString(ContainerExpression, SetValueOptions, watch.Expression);
			watchObject.SetValString(ContainerNumericFormat, SetValueOptions, watch.NumericFormat);
			watchObject.SetValNumber(ContainerBreakpointType, SetValueOptions, (double)watch.BreakpointType);
			watchObject.SetValIDispatch(ContainerExecution, SetValueOptions, watch.ExecutionScope);
			watchObject.SetValString(ContainerSequenceFilePath, SetValueOptions, watch.SequenceFileScope);
			watchObject.SetValString(ContainerSequenceName, SetValueOptions, watch.SequenceScope);
			watchObject.SetValBoolean(ContainerUseScopingContext, SetValueOptions, watch.UseScopingContext);
			return watchObject;
		}

		/// <summary>
		/// Unconverts a PropertyObject back into a watch expression. It should be a properly serialized watch expression.
		/// </summary>
		/// <param name="watchObject">The PropertyObject that should contain the watch expression</param>
		/// <param name="watch">Returns the watch expression</param>
		public void ConvertWatchObjectToWatchExpression(PropertyObject watchObject, ref WatchExpression watch)
		{
			// A string holds just the expression; a container holds a serialized watch expression.
			bool isArray;
			bool isObject;
			string typeName;
			PropertyValueTypes type = watchObject.GetType("", 0, out isObject, out isArray, out typeName);
			// A string object holds just the expression and carries no scope or format. Any other
			// non-container type is ignored.
			if (type != PropertyValueTypes.PropValType_Container)
			{
				if (type == PropertyValueTypes.PropValType_String)
				{
					watch.Expression = watchObject.GetValString("", 0);
				}
				return;
			}
			watch.Expression = watchObject.GetValString(ContainerExpression, 0);
			watch.NumericFormat = watchObject.GetValString(ContainerNumericFormat, 0);
			watch.BreakpointType = (WatchExpressionBreakType)(int)watchObject.GetValNumber(ContainerBreakpointType, 0);
			watch.ExecutionScope = watchObject.GetValIDispatch(ContainerExecution, 0) as Execution;
			watch.UseScopingContext = watchObject.GetValBoolean(ContainerUseScopingContext, 0);
			string sequenceFilePath = watchObject.GetValString(ContainerSequenceFilePath, 0);
			// Only the presence of a stored file path matters. The path itself is replaced with
			// the current context's file, which needs a non-null EvaluationContext.
			if (!string.IsNullOrEmpty(sequenceFilePath) && EvaluationContext != null)
			{
				// Pasted watches are set to use the sequence file of the current context.
				string path = EvaluationContext.SequenceFile.Path;
				// If sequence isn't saved, then the Path is empty, but we should go ahead and record whichever string
				// will be unique to this sequence.
				if (path == string.Empty)
				{
					path = EvaluationContext.SequenceFile.AsPropertyObjectFile().DisplayName;
				}
				watch.SequenceFileScope = path;
			}
			// A stored sequence name, if present, is replaced with the current context's sequence
			// name.
			string seqName = watch.SequenceScope = watchObject.GetValString(ContainerSequenceName, 0);
			if (!string.IsNullOrEmpty(seqName) && EvaluationContext != null)
			{
				watch.SequenceScope = EvaluationContext.Sequence.Name;
			}
		}

		/// <summary>
		/// Inserts a new watch before the current selected watch.
		/// </summary>
		/// <param name="sender">unused</param>
		/// <param name="e">unused</param>
		public void DoInsert(object sender, EventArgs e)
		{
			WatchExpressionData selectedData = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
			if (selectedData == null || selectedData.Evaluator == null)
			{
				InsertNewWatch(null, string.Empty, InsertOptions.Nothing);
			}
			else
			{
				InsertNewWatch(selectedData.Evaluator.WatchExpression, string.Empty, InsertOptions.Nothing);
			}
		}

		/// <summary>
		/// Edits a watch expression. This modifies the Watch Expression data directly in the client. Pops up the Watch Expression Editor.
		/// </summary>
		/// <param name="sender">unused</param>
		/// <param name="e">unused</param>
		public void DoEdit(object sender, EventArgs e)
		{
			WatchExpressionData data = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
			if (data != null)
			{
				int flags = 0;
				// Users without the privilege to edit runtime variables still get the dialog, but
				// in read-only mode.
				if (!Engine.CurrentUserHasPrivilege("EditRuntimeVariables"))
				{
					flags = ReadOnlyEditFlag;
				}
				if (data.Evaluator.WatchExpression.DisplayConfigurationDialog("", EvaluationContext, flags))
				{
					SequenceContext ctx = data.Evaluator.WatchView.EvaluationContext;
					data.Evaluator.Evaluate(ctx, true);
					RefreshView(WatchViewState.Normal);
				}
			}
		}

		/// <summary>
		/// Opens up the Variable Value modification window when triggered from a context menu action/
		/// </summary>
		/// <param name="sender">unused</param>
		/// <param name="e">unused</param>
		private void DoModfiyValue(object sender, EventArgs e)
		{
			WatchExpressionData data = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
			PropertyObject[] objects = new PropertyObject[] { data.PropertyObject };
			// The edit notification must approve before the dialog opens. The view is rebuilt only
			// if the dialog reports a change.
			if ((data != null) && data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(data, EditKinds.EditKind_ModifyValue, objects)))
			{
				bool changed = data.DisplayPropertiesDialog();
				if (changed)
				{
					RefreshView(WatchViewState.Rebuild);
					data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.EditKind_ModifyValue, objects));
				}
			}
		}

		/// <summary>
		/// Copies the value display string to the clipboard rather than the watch expression strings when the Copy Value command is used.
		/// </summary>
		public override void DoCopyValue()
		{
			if (SelectedRows.IsAnyRowSelected)
			{
				System.Windows.Forms.Clipboard.SetDataObject(CreateDataObjectForValueCopy());
			}
		}

		/// <summary>
		/// This function toggles whether to show all watches or just the watches that relate to the specific sequence.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DoShowAllWatches(object sender, EventArgs e)
		{
			// Toggling rebuilds immediately. Rebuild uses the flag to decide whether to scope by
			// the current context.
			mShowAllWatches = !mShowAllWatches;
			Rebuild();
		}

		/// <summary>
		/// Converts a menu text item to one of the string format codes.
		/// </summary>
		/// <param name="menuText">The menu text item used to create the string</param>
		/// <returns>String that represents a menu item</returns>
		private string GetMenuNumericFormatString(string menuText)
		{
			// Matching is done on the localized menu text, so these resource strings must stay
			// equal to the menu items.
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_REAL"))
				return "%f";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_INTEGER"))
				return "%i";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_UNSIGNED_INTEGER"))
				return "%u";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_HEX"))
				return "%#x";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_OCTAL"))
				return "%#o";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_BINARY"))
				return "%#b";
			if (menuText == MiscUtil.RString(Engine, "NUMERIC_FORMAT_DLG", "TYPE_DEFAULT"))
				return "";
			if (menuText == MiscUtil.RString(Engine, "WATCH_VIEW_CONTROL", "MENU_ITEM_FORMAT_CUSTOM"))
				return CustomNumericFormat;

			// Text that matches no item is returned as InvalidNumericFormat and still gets
			// assigned by EditNumericFormat.
			return InvalidNumericFormat;
		}

		public override void RestoreExpandedState(VariablesViewNet.ExpandedState savedState, VariablesViewData root)
		{
			WatchViewExpandedState castSavedState = savedState as WatchViewExpandedState;
			WatchExpressionData castRoot = root as WatchExpressionData;
			// Change flags are restored from the snapshot objects saved with the expanded state.
			// The insertion line has none to restore.
			if ((castSavedState != null) && (castRoot != null) && !castRoot.IsInsertionLine)
			{
				castRoot.UpdateValueChanged(true, false, castRoot.PropertyObject, castSavedState.CurrentValueObject, castSavedState.PreviousValueObject);
			}
			base.RestoreExpandedState(savedState, root);
		}

		private void SaveExpandedState(VariablesViewNet.ExpandedState expandedState, SequenceContext sequenceContext)
		{
			// Does not support threads having the same id, but doesn't make sense for a threadid to be used twice.
			if (sequenceContext != null)
			{
				bool found = false;
				int ThreadId = sequenceContext.Thread.Id;
				for (int i = 0; i < mExpandedStates.Count; i++)
				{
					if (mExpandedStates[i].FrameID == ThreadId)
					{
						found = true;
						// One saved state is kept per thread. A later save for the same thread
						// replaces the earlier one.
						mExpandedStates[i] = new FrameExpandedState(ThreadId, expandedState);
					}
				}
				if (!found)
				{
					mExpandedStates.Add(new FrameExpandedState(ThreadId, expandedState));
				}
			}
		}

		private VariablesViewNet.ExpandedState GetExpandedState(SequenceContext sequenceContext)
		{
			if (sequenceContext != null)
			{
				int ThreadId = sequenceContext.Thread.Id;
				for (int i = 0; i < mExpandedStates.Count; i++)
				{
					if (mExpandedStates[i].FrameID == ThreadId)
					{
						return mExpandedStates[i].ExpandedState;
					}
				}
			}
			// With no saved state for this thread, or no context, the current tree state is used.
			return GetExpandedState();
		}

		public override VariablesViewNet.ExpandedState GetExpandedState()
		{
			return new WatchViewExpandedState(WndPropertyPanel.RootObject as WatchViewData);
		}
		public override VariablesViewData CreateData(VariablesViewData parentData, PropertyObject thisPropertyObject)
		{
			if (parentData == null)
			{
				return new WatchViewData(thisPropertyObject, this);
			}
			if (thisPropertyObject is WatchExpression)
			{
				WatchEvaluator evaluator = new WatchEvaluator(thisPropertyObject as WatchExpression, this);
				mWatchEvaluators.Add(evaluator);
				return evaluator.GetEvaluatedData();
			}
			else
			{
				return new WatchExpressionData(parentData, thisPropertyObject, this);
			}
		}

		public override bool GotoLocation(NationalInstruments.TestStand.Interop.API.Location location, object locationDetails) { return false; }

		public override bool DoDelete(bool skipWarning, out IUndoItem undoItem)
		{
			undoItem = null;
			if (SelectedRows.IsAnyRowSelected)
			{
				Data currentSelectedData = WndPropertyPanel.FirstSelectedItem;
				// The selection count and sibling count are taken before removal, because the
				// rebuild below changes both.
				IList<int> indicies = SelectedRows.CreateOrderedIndexList();
				int numSiblingsBeforeDeleting = currentSelectedData.GetParentData().GetNumChildren();
				foreach (int row in SelectedRows)
				{
					WatchExpression watch = (WndPropertyPanel.GetRowData(row) as WatchExpressionData).Evaluator.WatchExpression;
					mWatches.Remove(watch);
				}
				RefreshView(WatchViewState.Rebuild);
				ChangeSelectionAfterDelete(currentSelectedData, indicies.Count, numSiblingsBeforeDeleting);
				return true;
			}
			return false;
		}

		private void ChangeSelectionAfterDelete(Data data, int numElementsSelected, int numSiblingsBeforeDeleting)
		{
			using (new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
			{
				SelectedRows.Clear();

				// Selects the sibling above the selected sibling
				if (data.Index + numElementsSelected + 1 == numSiblingsBeforeDeleting && data.Index > 0)
				{
					Data siblingAbove = data.GetParentData().GetChild(data.Index - 1);
					SelectedRows.SetRowHilite(siblingAbove.GetRow(), true, false);
					WndPropertyPanel.FocusCellRow = siblingAbove.GetRow();
				}
				// Selects the sibling below the selected sibling
				else if (data.GetParentData().GetNumChildren() > 1)
				{
					SelectedRows.SetRowHilite(data.GetRow(), true, false);
					WndPropertyPanel.FocusCellRow = data.GetRow();
				}
			}
		}

		public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
		{
			base.BuildContextMenu(contextMenu, false);
			WatchExpressionData data = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
			contextMenu.MenuItems.Add(new MenuItem("-"));
			contextMenu.MenuItems.Add(new MenuItem(MiscUtil.RString(Engine, "WATCH_VIEW_CONTROL", "MENU_ITEM_MODIFY_VALUE"), DoModfiyValue)
				{ Enabled = data != null && !data.IsInsertionLine && data.PropertyObject != null });
			contextMenu.MenuItems.Add(new MenuItem(MiscUtil.RString(Engine, "WATCH_VIEW_CONTROL", "MENU_ITEM_DELETE_ALL"), DeleteAll) { Enabled = CanDeleteAll() });
			contextMenu.MenuItems.Add(new MenuItem(MiscUtil.RString(Engine, "WATCH_VIEW_CONTROL", "MENU_ITEM_SHOW_ALL_WATCHES"), DoShowAllWatches) { Checked = mShowAllWatches });
		}

		public void DeleteAll(object sender, EventArgs e)
		{
			// Removal only changes the engine's watch set. The tree is rebuilt once afterwards, so
			// the indices walked here stay valid.
			for (int i = (Root as VariablesViewData).GetNumChildren() - 1; i >= 0; i--)
			{
				if (((Root as VariablesViewData).GetChild(i) as WatchExpressionData) != null
					&& ((Root as VariablesViewData).GetChild(i) as WatchExpressionData).IsInsertionLine == false)
				{
					WatchExpression toDelete = ((Root as VariablesViewData).GetChild(i) as WatchExpressionData).Evaluator.WatchExpression;
					mWatches.Remove(toDelete);
				}
			}
			RefreshView(WatchViewState.Rebuild);
		}

		/// <summary>
		/// Determines if the user can Delete all watchs.
		/// </summary>
		/// <returns>Returns true if there is at least one watch and the user may edit runtime variables.</returns>
		public bool CanDeleteAll()
		{
			// The root always holds the insertion line, so more than one child means at least one
			// watch exists.
			return ((Root as WatchViewData).GetNumChildren() > 1)
				&& (Engine.CurrentUserHasPrivilege("EditRuntimeVariables"));
		}
		#endregion

		protected override void SeqEditVariablesView_FileEdited( FileEditedEventArgs e )
		{
 			base.SeqEditVariablesView_FileEdited (e);
			if (e.ValuesOnly)
			{
				RefreshView(WatchViewState.Normal);
			}
		}

		protected override void EditNumericFormat(object sender, EventArgs e)
		{
			// Get the kind of format the user wants to use.
			string formatString = GetMenuNumericFormatString((sender as MenuItem).Text);
			WatchExpressionData data = WndPropertyPanel.FirstSelectedItem as WatchExpressionData;
			WatchEvaluator ExpressionEvaluator = (data != null) ? data.Evaluator : null;
			if ((data != null) && data.CanEditNumericFormat)
			{
				// For the custom format, a temporary number hosts the format dialog. If the dialog
				// is cancelled, formatString keeps the watch's current format, so nothing changes.
				if (formatString == CustomNumericFormat)
				{
					// This will launch the Specify Numeric Format Property dialog, and then the
					// user can specify the proper string.
					formatString = ExpressionEvaluator.WatchExpression.NumericFormat;
					PropertyObject propObj = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
					propObj.GetPropertyObject("", 0).Type.Representation = data.GetEditNumericFormatRepresentation();
					if (data.PropertyValueType != PropertyValueTypes.PropValType_Container)
					{
						if (propObj.GetPropertyObject("", 0).Type.Representation == PropertyRepresentations.PropRep_Double)
						{
							// A double is coerced from whatever value type the watch holds. Other
							// representations copy the raw variant.
							double val = data.PropertyObject.GetValNumber("", CoerceValueOptions);
							propObj.SetValNumber("", 0, val);
						}
						else
						{
							propObj.SetValVariant("", 0, data.PropertyObject.GetValVariant("", 0));
						}
					}
					propObj.NumericFormat = ExpressionEvaluator.WatchExpression.NumericFormat;
					bool changed;
					// Launch the dialog
					if (propObj.DisplayEditNumericFormatDialog("", out changed, NumericFormatDialogEnableDefault))
					{
						formatString = propObj.NumericFormat;
					}
				}
				
				ExpressionEvaluator.WatchExpression.NumericFormat = formatString;

				// Only the value column is repainted. The format is read again when each cell is
				// drawn.
				WndPropertyPanel.InvalidateColumn((int)WatchColumns.ValueColumn);
			}
		}

		#region Clipboard Support
		public override bool CanPaste()
		{
			VariablesViewData destinationData = null;
			// A focus row of -1 means there is no focused row.
			if (FocusCellRow != -1)
			{
				destinationData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
			}
			if (destinationData != null)
			{
				VariablesViewData destinationDataParent = destinationData.GetParentData() as VariablesViewData;
				// Pasting targets the parent of the focused row. Only the parent decides whether
				// the clipboard data is accepted.
				return destinationDataParent.AcceptsCurrentClipboardDataForInsertion();
			}
			return false;
		}

		#region Copy Support

		/// <summary>
		/// Creates a Data Object (clipboard) for a cut or copy command. The clipboard data contains all the currently selected expressions, plus the serialized watch expression information.
		/// </summary>
		/// <param name="usedForCutting">Specifies whether the copy was performed from cut. Different: data from cut is deleted by the Cut command, non-cut data must be manually deleted.</param>
		/// <returns></returns>
		public override DataObject CreateDataObjectForCopy(bool usedForCutting)
		{
			// Text format gets one expression per line. The custom format gets the serialized
			// watches.
			StringBuilder textBuilder = new StringBuilder();

			// Determine the number of propertyObject elements that need to be in the propertyObject array.
			// Do not make element for array elements (index handles those) or non-root expressions (object handles these).
			int numPropObjs = 0;
			WatchExpressionData currentData = null;
			foreach (int rowIndex in SelectedRows)
			{
				currentData = WndPropertyPanel.GetRowData(rowIndex) as WatchExpressionData;

				if (currentData.IsCopyable)
				{
					if (!(usedForCutting && !(currentData.IsCuttable)))
					{
						bool isArray = false;
						bool isObject = true;
						string typeName = "";
						if (currentData.PropertyObject != null)
						{
							currentData.PropertyObject.GetType("", 0, out isObject, out isArray, out typeName);
						}
						if (!currentData.IsSubProperty || isObject)
						{
							numPropObjs++;
						}
					}
				}
			}
			PropertyObject[] propObjs = new PropertyObject[numPropObjs];

			int seqArrayIndex = 0;

			foreach (int rowIndex in SelectedRows)
			{
				currentData = WndPropertyPanel.GetRowData(rowIndex) as WatchExpressionData;

				if (currentData.IsCopyable)
				{
					if (!(usedForCutting && !(currentData.IsCuttable)))
					{
						if (textBuilder.Length != 0)
						{
							textBuilder.Append(Environment.NewLine);
						}
						if (currentData.IsSubProperty)
						{
							string pathExpression = GetPropertyObjectPathExpression(currentData);
							textBuilder.Append(pathExpression);
							bool isArray = false;
							bool isObject = false;
							string typeName = "";
							currentData.PropertyObject.GetType("", 0, out isObject, out isArray, out typeName);
							if (isObject)
							{
								propObjs[seqArrayIndex] = Engine.NewPropertyObject(PropertyValueTypes.PropValType_String, false, "", 0);
								propObjs[seqArrayIndex].SetValString("", 0, pathExpression);
								seqArrayIndex++;
							}
						}
						else
						{
							propObjs[seqArrayIndex] = ConvertWatchExpressionToWatchObject(currentData.Evaluator.WatchExpression);
							seqArrayIndex++;
							textBuilder.Append(currentData.Evaluator.WatchExpression.Expression);
						}
					}
				}
			}

			DataObject data = new DataObject();
			data.SetData(DataFormats.Text, true, textBuilder.ToString());

			// The custom format is added only when there is at least one object to serialize.
			// Otherwise the clipboard holds text only.
			if (numPropObjs > 0)
			{
				DataFormats.Format binaryFormat = DataFormats.GetFormat(WatchExpressionClipboardFormat);
				string serializedData = Engine.SerializeObjects(propObjs, SerializeObjectsOptions);
				// UTF-16 is used here, and InsertData decodes with UnicodeEncoding. Both sides
				// must change together.
				UnicodeEncoding UEncode = new UnicodeEncoding();
				byte[] UEncodeBytes = UEncode.GetBytes(serializedData);
				MemoryStream stream = new MemoryStream(UEncodeBytes);
				data.SetData(binaryFormat.Name, false, stream);
			}
			return data;
		}

		protected override string GetPropertyObjectPathExpression(VariablesViewData data)
		{
			string path = "";
			// The path is built from the leaf up, prepending one segment per level. For example,
			// the segments "Field", "[2]" and "Locals.Arr" give "Locals.Arr[2].Field". A dot is
			// inserted only when the path built so far does not start with "[".
			for (WatchExpressionData d = data as WatchExpressionData; d != null; d = d.GetParentData() as WatchExpressionData)
			{
				string segment = string.Empty;
				if (!d.IsSubProperty)
				{
					// An expression containing an assignment is wrapped in parentheses, so that
					// appended member access binds to its result.
					if (ExpressionContainsAssignment(d.DisplayExpression))
					{
						segment = "(" + d.DisplayExpression + ")";
					}
					else
					{
						segment = d.DisplayExpression;
					}
				}
				else if (!d.IsArrayElement)
				{
					segment = d.PropertyObject.Name;
				}
				else if (d.IsObject && d.PropertyObject.Name != "")
				{
					// reference the value in quotes -- use [<string>]
					// -Need to escape any "s or \s internally.
					segment = "[\"" + d.PropertyObject.Name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"]";
				}
				else if (d.PropertyObject.Parent != null)
				{
					// Use the array index of the element rather than its name.
					segment = d.PropertyObject.Parent.GetArrayIndex("", 0, d.Index);
				}
				if (segment != "")
				{
					// The check reads the first character of the path built so far, so "["
					// segments attach without a dot.
					if (path != "" && path[0] != '[')
					{
						path = "." + path;
					}
					path = segment + path;
				}
			}
			return path;
		}

		private bool ExpressionContainsAssignment(string expression)
		{
			ExpressionWrapper expressionWrapper = new ExpressionWrapper(Engine);
			expressionWrapper.Text = expression;
			// Only a real assignment token counts, so "==" or an "=" inside a string does not.
			for (int i = 0; i < expressionWrapper.NumTokens; i++)
			{
				if (expressionWrapper.IsTokenCode(i, TokenCode.TokenCode_Assignment))
				{
					return true;
				}
			}
			return false;
		}

		public virtual DataObject CreateDataObjectForValueCopy()
		{
			StringBuilder textBuilder = new StringBuilder();
			WatchExpressionData currentData = null;
			foreach (int rowIndex in SelectedRows)
			{
				currentData = WndPropertyPanel.GetRowData(rowIndex) as WatchExpressionData;
				if (currentData.IsCopyable)
				{
					if (textBuilder.Length != 0)
					{
						textBuilder.Append(Environment.NewLine);
					}
					textBuilder.Append(currentData.GetValueDisplayString(true));
				}
			}
			DataObject data = new DataObject();
			data.SetData(DataFormats.Text, true, textBuilder.ToString());
			return data;
		}
		#endregion
		#endregion

		protected void executionViewManager_Trace(object sender, _ExecutionViewMgrEvents_TraceEvent e)
		{
			if ((mExecutionViewManager != null) && (Visible))
			{
				// Update the watch view with the context from the trace event, but only
				// if there are any watch expressions to show, because refreshing on every trace
				// can be a large performance hit.
				WatchExpressions watchExpressions = Engine.GetWatchExpressions(ClientFile, (SequenceContext)null, WatchMatchBaseFlags);
				// Refreshing on every trace is costly, so it happens only when the client file has
				// at least one watch.
				if (watchExpressions.Count > 0)
				{
					Enabled = true;
					// The trace context is valid only for this refresh. It is cleared right after,
					// so no later access uses a context from a running execution.
					mValidContext = e.ctxt;
					RefreshView(WatchViewState.OnTrace);
					mValidContext = null;
				}
			}
		}

		protected void executionViewManager_ContextChanged(object sender, _ExecutionViewMgrEvents_ContextChangedEvent e)
		{
			if (mExecutionViewManager != null)
			{
				// A context that was already set, for example while paused, is kept after the
				// refresh. A context that was not set is cleared again.
				bool needToClearEvaluationContextValue = (mValidContext == null);
				mValidContext = e.ctxt;
				WatchViewState options = WatchViewState.OnContextChanged;
				RefreshView(options);
				if (needToClearEvaluationContextValue)
				{
					mValidContext = null;
				}
			}
		}

		protected void executionViewManager_RunStateChanged(object sender, _ExecutionViewMgrEvents_RunStateChangedEvent e)
		{
			if (mExecutionViewManager != null)
			{
				UpdateRunState(e.newRunState);
			}
		}


		#region Windows Forms Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WatchView));
			this.SuspendLayout();
			// 
			// WndPropertyPanel
			// 
			this.WndPropertyPanel.Name = "WndPropertyPanel";
			this.WndPropertyPanel.Size = new System.Drawing.Size(272, 128);
			// 
			// WatchView
			// 
			this.Name = "WatchView";
			this.Size = new System.Drawing.Size(272, 128);
			this.ResumeLayout(false);

		}
		#endregion


		#region Classes for Watch Expressions
		///<summary>
		/// Exists to save the current expand/collapse state of all the Watch Expressions that are in an open Watch Window.
		///</summary>
		public class WatchViewExpandedState : VariablesViewNet.ExpandedState
		{
			private PropertyObject mPreviousValueObject;
			/// <summary>
			/// Gets the PropertyObject obtained after the previous Evaluation that the WatchViewData was Expanded to.
			/// </summary>
			public PropertyObject PreviousValueObject
			{
				get
				{
					return mPreviousValueObject;
				}
			}

			private PropertyObject mCurrentValueObject;
			/// <summary>
			/// Gets the PropertyObject that was obtained in the most recent evaluation when the WatchExpressionData was expandedState
			/// </summary>
			///
			public PropertyObject CurrentValueObject
			{
				get
				{
					return mCurrentValueObject;
				}
			}

			private SelectionStates mSelection;
			/// <summary>
			/// Gets the Selection state of all the children.
			/// </summary>
			///
			public SelectionStates Selection
			{
				get
				{
					return mSelection;
				}
			}

			/// <summary>
			/// Creates a new WatchViewExpandedState from the root WatchViewData item. This will record the Selection state of all the children.
			/// </summary>
			///
			/// <param name="root">
			///     The root WatchViewData item.
			/// </param>
			///
			public WatchViewExpandedState(WatchViewData root)
				: base(root)
			{
				mPreviousValueObject = null;
				mCurrentValueObject = null;
				mSelection = root.VariablesViewControl.GetSelectionState();
			}

			/// <summary>
			/// Creates a new WatchViewExpandedState based on input WatchEpxressionData
			/// Records the PropertyObjects associated with previous evaluation and the most
			/// recent evaluation for the WatchExpressionData.
			/// </summary>
			///
			/// <param name="data">
			///     The WatchExpressionData that contains the current/old PropertyObjects
			/// </param>
			///
			protected WatchViewExpandedState(WatchExpressionData data)
				: base(data)
			{
				// Snapshots are kept only for sub-properties or watches that evaluated cleanly, so
				// a failed watch restores with no change history.
				if (data.IsSubProperty || data.EvaluationSucceeded)
				{
					mPreviousValueObject = data.PreviousValueObject;
					mCurrentValueObject = data.CurrentValueObject;
				}
				else
				{
					mPreviousValueObject = null;
					mCurrentValueObject = null;
				}
			}

			protected override void AddNewChildExpandedState(VariablesViewData child)
			{
				base.Children.Add(new WatchViewExpandedState(child as WatchExpressionData));
			}
		}

		#region WatchExpression Columns

		/// <summary>
		/// Class that describes the behavior of the Watch Expression column
		/// </summary>
		public class WatchExpressionColumn : NationalInstruments.TestStand.TSDotNetUIControls.NameColumn
		{
			private string mEmptyWatchString;
			private WatchView mWatchView;

			//------------------------------
			// VariablesViewColumn Members
			//-------------------------------
			public WatchExpressionColumn()
				: base(MainForm.GetTSEngine(), MainForm.RString("WATCH_VIEW_CONTROL", "EXPRESSION_COLUMN"), 260, true, 0)
			{
				mEmptyWatchString = MainForm.RString("WATCH_VIEW_CONTROL", "EXPRESSION_EMPTY_WATCH");
			}

			public WatchView WatchView
			{
				set
				{
					mWatchView = value;
				}
			}

			public override bool IsEnabled(VariablesViewData data, DragonNet.TIWEnabledAttributes args)
			{
				// While not paused, every element is enabled. The paused case is restricted
				// further below.
				if (mWatchView.ExecutionPaused)
				{
					if (args.ControlID == ElementId.Id_TtxExpressionButton ||
						args.ControlID == ElementId.Id_TxtEvaluateButton)
					{
						return IsEditable(data) && (data.VariablesViewControl.WndPropertyPanel.Enabled)
							&& !data.VariablesViewControl.WndPropertyPanel.ReadOnly;
					}
					else
					{
						return base.IsEnabled(data, args);
					}
				}
				else
				{
					return true;
				}
			}

			public override bool IsEditable(VariablesViewData data)
			{
				if (mWatchView.ExecutionPaused)
				{
					WatchExpressionData watchExpressionData = (WatchExpressionData)data;
					// Only top-level watches and the insertion line take expression edits.
					return (!watchExpressionData.IsSubProperty || watchExpressionData.IsInsertionLine)
						&& data.VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables");
				}
				else
				{
					return false;
				}
			}

			public override InputWindowType GetInputWindow(VariablesViewData data)
			{
				if (mWatchView.ExecutionPaused)
				{
					WatchExpressionData watchExpressionData = (WatchExpressionData)data;
					if (!watchExpressionData.IsSubProperty || watchExpressionData.IsInsertionLine)
					{
						if (data.VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables"))
						{
							return InputWindowType.IWT_ExpressionEdit;
						}
					}
					return InputWindowType.IWT_Text;
				}
				else
				{
					return InputWindowType.IWT_Text;
				}
			}

			public override void InputWindowEvent(VariablesViewData data, TIWEvent iwEvent)
			{
				if ((iwEvent.Event == EventType.MouseButtonUp) &&
					((iwEvent.EventData as MouseEventArgs).Button == MouseButtons.Left))
				{
					AxExpressionEdit edit = iwEvent.InputWindow.ActiveControl as AxExpressionEdit;
					if (iwEvent.ctlId == ElementId.Id_TtxExpressionButton)
					{
						edit.Buttons.GetItem(1, SpecifyExpressionEditButton.SpecifyExpressionEditButtonIterator).DoClick();
					}
					else if (iwEvent.ctlId == ElementId.Id_TxtEvaluateButton)
					{
						edit.Buttons.GetItem(2, SpecifyExpressionEditButton.SpecifyExpressionEditButtonIterator).DoClick();
					}
				}
			}

			public override InputWindow CreateInputWindow(VariablesViewData data, TIWCreate createStruct)
			{
				if (GetInputWindow(data) == InputWindowType.IWT_ExpressionEdit)
				{
					VariableExpressionTextInputWindowEx expressionEditWindow;
					object userData;
					// Without a context, the editor works against a fresh edit context instead.
					if ((data.VariablesViewControl as WatchView).mValidContext != null)
					{
						expressionEditWindow = new VariableExpressionTextInputWindowEx(createStruct,
						  new TIWExpressionEditArgs((data.VariablesViewControl as WatchView).mValidContext as PropertyObject, true, false),
						  new TIWElementArgs((short)ElementStates.Element_Locked, (short)ElementStates.Element_Locked, (short)ElementStates.Element_Visible));
					}
					else
					{
						expressionEditWindow = new VariableExpressionTextInputWindowEx(createStruct,
							new TIWExpressionEditArgs(data.VariablesViewControl.Engine.NewEditContext(null, null, out userData) as PropertyObject, true, false),
							new TIWElementArgs((short)ElementStates.Element_Locked, (short)ElementStates.Element_Locked, (short)ElementStates.Element_Visible));
					}

					AxExpressionEdit edit = expressionEditWindow.ActiveControl as AxExpressionEdit;
					// insert two new buttons to bring up seq. analysis modal and to evaluate an expression.
					edit.Buttons.Insert(0, 1); // click this to bring up sequence analysis modal
					edit.Buttons.Insert(1, 2); // click this to evaluate the expression

					// hide the new buttons
					edit.Buttons.GetItem(0, SpecifyExpressionEditButton.SpecifyExpressionEditButtonDisabled).Visible = false;
					edit.Buttons.GetItem(1, SpecifyExpressionEditButton.SpecifyExpressionEditButtonDisabled).Visible = false;
					
					return expressionEditWindow;
				}
				else
				{
					return (base.CreateInputWindow(data, createStruct));
				}
			}

			public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
			{
				if (args.ControlID == ElementId.Id_TtxExpressionButton)
				{
					args.ValueContext = ValueContext.ValCntxt_EditHeaderString;
					return MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "BROWSE_EXPRESSION");
				}
				else if (args.ControlID == ElementId.Id_TxtEvaluateButton)
				{
					args.ValueContext = ValueContext.ValCntxt_EditHeaderString;
					return MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "EVALUATE_EXPRESSION");
				}
				if (!data.IsInsertionLine)
				{
					WatchExpressionData watchData = (WatchExpressionData)data;
					if (!watchData.IsSubProperty)
					{
						return data.VariablesViewControl.Engine.LocalizeExpression(watchData.DisplayExpression, DecimalPointLocalizationOptions.DecPtLocOption_DoNotApplyToIntegers);
					}
					else
					{
						if (mWatchView.CanAccessPropertyObjects)
						{
							// Sub-property text is cached while objects are accessible, and the
							// cached text is shown when they are not.
							return watchData.mCachedExpressionColumnValue = base.GetStringValue(data, args);
						}
						else
						{
							return watchData.mCachedExpressionColumnValue;
						}
					}
				}
				if (args.ValueContext == ValueContext.ValCntxt_EditInitialString)
					return string.Empty;
				else
					return mEmptyWatchString;
			}

			public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
			{
				WatchExpressionData watchData = data as WatchExpressionData;
		
				// Text is applied when either the new text or the current expression is non-empty.
				// Clearing an expression is therefore accepted, while an empty insertion line is
				// left alone.
				if (!WatchExpressionData.IsExpressionEmpty(str) || !WatchExpressionData.IsExpressionEmpty(watchData.DisplayExpression))
				{
					str = data.VariablesViewControl.Engine.DelocalizeExpression(str, DecimalPointLocalizationOptions.DecPtLocOption_DoNotApplyToIntegers);
					if (watchData.DisplayExpression != str)
					{
						// Typing on the insertion line creates a new watch instead of editing one.
						if (data.IsInsertionLine)
						{
							mWatchView.InsertNewWatch(null, str, InsertOptions.Nothing);
						}
						else
						{
							#region WndPropertyPanel.AutoFreezeUpdate
							using (new WndPropertyPanel.AutoFreezeUpdate(data.VariablesViewControl.WndPropertyPanel))
							{
								watchData.Evaluator.WatchExpression.Expression = str;
								watchData.DisplayExpression = str;
								SequenceContext ctx = watchData.Evaluator.WatchView.EvaluationContext;
								watchData.Evaluator.Evaluate(ctx, true);

								bool valueChanged = true;
								if (watchData.Evaluator != null)
								{
									watchData.Evaluator.UpdateData(true, valueChanged);
								}

								mWatchView.UpdateAllData(valueChanged);
							}
							mWatchView.RefreshView(WatchViewState.Normal);
							#endregion
						}
					}
				}
				PropertyObject[] objects = new PropertyObject[] { watchData.PropertyObject };
				// The edit notification fires even when nothing was changed.
				data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.EditKind_ModifyValue, objects));
				return true;
			}

			public override void GetImages(VariablesViewData data, TIWImageArgs args)
			{
				WatchExpressionData watchData = (WatchExpressionData)data;

				args.ImageList = NationalInstruments.TestStand.TSUtils.TSImages.ImageList;
				int index = -1;

				if (args.ctlId == ElementId.Id_ExpressionColumns)
				{
					if (data.IsInsertionLine)
					{
						index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("ni_watch.ico");
					}
					else if (!watchData.IsSubProperty
						&& watchData.Evaluator.WatchExpression != null
						&& mWatchView.EvaluationContext != null
						&& watchData.Evaluator.WatchExpression.BreakpointTriggered(mWatchView.EvaluationContext))
					{
						index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("StepBreakpoint.ico");
					}
					else if (watchData.IsSubProperty
						|| ((watchData.EvaluationSucceeded) && string.IsNullOrEmpty(watchData.EvaluationException)))
					{
						// Images are cached while objects are accessible. Without a cache, a
						// generic unknown image is shown.
						if (mWatchView.CanAccessPropertyObjects)
						{
							base.GetImages(data, args);
							watchData.mCachedExpressionColumnImages = new List<int>(args.ImageIndices);
						}
						else if (watchData.mCachedExpressionColumnImages != null)
						{
							args.ImageIndices.Clear();
							args.ImageIndices.AddRange(watchData.mCachedExpressionColumnImages);
						}
						else
						{
							index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("Unknown.ico");
						}
					}
					else if ((watchData.Evaluator.EvaluationFailed) || (watchData.EvaluationException != string.Empty))
					{
						index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("Error.ico");
					}
					else
					{
						index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("Warning.ico");
					}
				}
				else if (args.ctlId == ElementId.Id_TtxExpressionButton)
				{
					index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("statement.ico");
				}
				else if (args.ctlId == ElementId.Id_TxtEvaluateButton)
				{
					index = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey("CheckExpr.ico");
				}

				if (index != -1)
				{
					args.ImageIndices.Add(index);
				}
			}
		}
		#endregion

		#region WatchExpression Values editing
		/// <summary>
		/// Class that describes behavior of the Watch Value column
		/// </summary>
		public class WatchValueColumn : NationalInstruments.TestStand.TSDotNetUIControls.ExecutionValueColumn
		{
			private WatchView mWatchView;

			//---------------------------
			// VariablesViewColumn
			//------------------------
			public WatchValueColumn()
				: base(MainForm.RString("WATCH_VIEW_CONTROL", "VALUE_COLUMN"), 110, true, 1)
			{
			}

			public WatchView WatchView
			{
				set
				{
					mWatchView = value;
				}
			}

			public override InputWindowType GetInputWindow(VariablesViewData data)
			{
				WatchExpressionData watchData = data as WatchExpressionData;
				// The value cannot be edited when there is no object, no context, a read-only
				// panel or a recorded read error.
				if ((data.PropertyObject == null)
					|| !(mWatchView.CanAccessPropertyObjects)
					|| data.VariablesViewControl.WndPropertyPanel.ReadOnly
					|| watchData.EvaluationException != string.Empty)
				{
					return InputWindowType.IWT_NONE;
				}
				else
				{
					return base.GetInputWindow(data);
				}
			}

			public override InputWindow CreateInputWindow(VariablesViewData data, TIWCreate createStruct)
			{
				if (GetInputWindow(data) == InputWindowType.IWT_ItemComboBox)
				{
					object val = GetObjectValue(data, new TIWValueArgs(createStruct));
					// The drop-down is used only when the value reads as an int without error.
					// Otherwise the base window is used.
					if ((val is int) && (data as WatchExpressionData).EvaluationException == string.Empty)
					{
						return CreateDropDownInputWindow((int)val, data, createStruct);
					}
				}
				return base.CreateInputWindow(data, createStruct);
			}

			public override bool IsEnabled(VariablesViewData data, DragonNet.TIWEnabledAttributes args)
			{
				if (!mWatchView.CanAccessPropertyObjects)
				{
					return false;
				}
				return base.IsEnabled(data, args);
			}

			public override bool IsEditable(VariablesViewData data)
			{
				if (mWatchView.ExecutionPaused)
				{
					if (!mWatchView.CanAccessPropertyObjects)
						return false;
					if ((data.PropertyObject.GetFlags("", 0) & NotEditablePropertyFlag) != 0)
						return false;
					return base.IsEditable(data);
				}
				else
				{
					return false;
				}
			}

			public override string GetStringValue(VariablesViewData data, DragonNet.TIWValueArgs args)
			{
				if (args.ControlID == ElementId.Id_TtxExpressionButton)
				{
					args.ValueContext = ValueContext.ValCntxt_EditHeaderString;
					return MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "RELEASE_OBJECT");
				}

				WatchExpressionData watchData = data as WatchExpressionData;

				if (mWatchView.CanAccessPropertyObjects)
				{
					string stringVal = watchData.GetValueDisplayString();
					// A string value is quoted for display only. The initial edit text stays
					// unquoted.
					if (args.ValueContext != ValueContext.ValCntxt_EditInitialString && !watchData.IsInsertionLine)
					{
						if (watchData.IsSubProperty ||
							(watchData.EvaluationSucceeded))
						{
							if (watchData.PropertyValueType == PropertyValueTypes.PropValType_String)
							{
								stringVal = "\"" + stringVal + "\"";
							}
						}
					}
					// The last shown text is cached, so it can still be displayed once the context
					// is gone.
					return watchData.mCachedValueColumnValue = stringVal;
				}
				else
				{
					return watchData.mCachedValueColumnValue;
				}
			}

			public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
			{
				WatchExpressionData watchData = data as WatchExpressionData;
				watchData.ValueModifiedByUser = true;
				return base.SetStringValue(data, str, args);
			}

			public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
			{
				WatchExpressionData watchValueData = data as WatchExpressionData;
				try
				{
					if (string.IsNullOrEmpty(watchValueData.EvaluationException))
					{
						if (mWatchView.CanAccessPropertyObjects)
						{
							object val = base.GetObjectValue(data, args);
							return val;
						}
						else
						{
							// Without a context, 0 is returned instead of touching runtime
							// objects.
							return 0;
						}
					}
				}
				catch (Exception e)
				{
					if (watchValueData != null)
					{
						watchValueData.EvaluationException = e.Message;
					}
				}
				// A read error is stored on the row, and its message is returned as the value.
				if ((watchValueData != null) && (watchValueData.EvaluationException != string.Empty))
				{
					if (args.InputWindow != null)
					{
						watchValueData.VariablesViewControl.WndPropertyPanel.RecreateInputWindows();
					}
					watchValueData.InvalidateRow();
					return watchValueData.EvaluationException;
				}

				return 0;
			}

			public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
			{
				bool success = false;
				try
				{
					success = base.SetObjectValue(data, itemData, args);
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					// Only this engine error code is swallowed and reported as a failed set. Any
					// other COM error propagates.
					if (e.ErrorCode != SetTypeNotSupportedErrorCode)
					{
						throw;
					}
					else
					{
						success = false;
					}
				}
				return success;			
			}

			public override void GetTextAttributes(VariablesViewData data, TIWTextAttributes textAttr)
			{
				// Changed values are drawn in the theme's error color, whether or not a context is
				// available.
				if ((data as WatchExpressionData).ValueChanged)
				{
					textAttr.color = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.ErrorTextForegroundColor;
				}
				else if (mWatchView.CanAccessPropertyObjects || (data.PropertyObject == null))
				{
					base.GetTextAttributes(data, textAttr);
				}
			}
		}
		#endregion

		#region WatchExpressionType

		/**********************************************************************************************//**
		 * Class that describes the behavior of the Watch Expression Type column
		 **************************************************************************************************/

		public class WatchTypeColumn : NationalInstruments.TestStand.TSDotNetUIControls.ExecutionTypeColumn
		{
			private WatchView mWatchView;

			public WatchTypeColumn()
				: base(MainForm.RString("WATCH_VIEW_CONTROL", "TYPE_COLUMN"),
					130, true, 2)
			{
			}

			public WatchView WatchView
			{
				set
				{
					mWatchView = value;
				}
			}

			public override InputWindowType GetInputWindow(VariablesViewData data)
			{
				return InputWindowType.IWT_NONE;
			}

			public override bool IsEditable(VariablesViewData data)
			{
				return (mWatchView.ExecutionPaused) && (mWatchView.CanAccessPropertyObjects) && (base.IsEditable(data));
			}

			public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
			{
				if (data.IsInsertionLine)
					return "";
				WatchExpressionData watchData = data as WatchExpressionData;
				// The data value is evaluated here for the Type column.
				// This is because, upon insert, the Type must be retrieved instantly. In other
				// columns this is done lazily (when the items are expanded), but the Type string doesn't
				// evaluate until GetStringValue is performed.

				//The Next Line was moved from "if (watchData.IsSubProperty)" because the Type columns was not updating when a pop up action was used. 
				if (watchData.IsSubProperty || watchData.EvaluationSucceeded)
				{
					if (!watchData.IsSubProperty)
					{
						return watchData.TypeDisplayString;
					}
					else if (mWatchView.CanAccessPropertyObjects)
					{
						return watchData.mCachedTypeColumnValue = data.PropertyObject.GetTypeDisplayString("", 0);
					}
					else
					{
						return watchData.mCachedTypeColumnValue;
					}
				}
				// No need to call GetTypeDisplayString
				else if (watchData.Evaluator.EvaluationFailed)
				{
					return MainForm.RString("WATCH_VIEW_CONTROL", "TYPE_EVALUATION_FAILED");
				}
				else
					return "";
			}
		}
		#endregion

		#region WatchExpressionBreakpoints
		public class WatchBreakpointColumn : NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn
		{
			private WatchView mWatchView;

			//----------------------
			// VariablesViewColumn
			//----------------------

			public WatchBreakpointColumn()
				: base(MainForm.RString("WATCH_VIEW_CONTROL", "BREAKPOINT_COLUMN"), 80, true, 3)
			{
			}

			public WatchView WatchView
			{
				set
				{
					mWatchView = value;
				}
			}

			public override bool IsEditable(VariablesViewData data)
			{
				return (mWatchView.ExecutionPaused)
					&& (data.VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables"));
			}

			public override InputWindowType GetInputWindow(VariablesViewData data)
			{
				if (data.IsInsertionLine || (data as WatchExpressionData).IsSubProperty)
					return InputWindowType.IWT_NONE;
				else
					return InputWindowType.IWT_ItemComboBox;
			}

			public override InputWindow CreateInputWindow(VariablesViewData data, TIWCreate createStruct)
			{
				InputWindowType iwType = GetInputWindow(data);
				if (iwType == InputWindowType.IWT_ItemComboBox)
				{
					TIWDropListArgs createParamas = new TIWDropListArgs(WatchExpressionData.GetBreakpointTypeComboInfo());
					return (new DropDownComboBoxInputWindow(createStruct, createParamas));
				}
				else
				{
					return base.CreateInputWindow(data, createStruct);
				}
			}

			public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
			{
				if (!data.IsInsertionLine)
				{
					return (data as WatchExpressionData).BreakPointTypeDisplayString;
				}
				return "";
			}

			public override string GetSortString(PropertyObject obj)
			{
				return "";
			}

			public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
			{
				return false;
			}

			public override long GetNumericValue(VariablesViewData data, TIWValueArgs args)
			{
				return 0;
			}

			public override bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
			{
				return false;
			}

			public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
			{
				return (data as WatchExpressionData).BreakPointType;
			}

			public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
			{
				(data as WatchExpressionData).BreakPointType = (WatchExpressionBreakType)itemData;
				return true;
			}
		}
		#endregion

		#region WatchExpressionAttached
		public class WatchAttachedColumn : NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewColumn
		{
			private WatchView mWatchView;

			//----------------------
			// VariablesViewColumn
			//----------------------

			public WatchAttachedColumn()
				: base(MainForm.RString("WATCH_VIEW_CONTROL", "ATTACHED_COLUMN"),
					70, true, 4)
			{
			}

			public WatchView WatchView
			{
				set
				{
					mWatchView = value;
				}
			}

			public override bool IsEditable(VariablesViewData data)
			{
				if (mWatchView.ExecutionPaused)
				{
					if (data.IsInsertionLine || (data as WatchExpressionData).IsSubProperty)
						return false;
					WatchView view = data.VariablesViewControl as WatchView;
					// Scoping needs a context, because enabling it copies the current file and
					// sequence.
					return (view.EvaluationContext != null) && data.VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables");
				}
				else
				{
					return false;
				}
			}

			public override bool IsEnabled(VariablesViewData data, DragonNet.TIWEnabledAttributes args)
			{
				return IsEditable(data);
			}

			public override InputWindowType GetInputWindow(VariablesViewData data)
			{
				if (data.IsInsertionLine || (data as WatchExpressionData).IsSubProperty)
					return InputWindowType.IWT_NONE;
				else
					return InputWindowType.IWT_CheckBox;
			}

			public override InputWindow CreateInputWindow(VariablesViewData data, TIWCreate createStruct)
			{
				InputWindowType iwType = GetInputWindow(data);
				if (iwType == InputWindowType.IWT_CheckBox)
				{
					return new CheckBoxInputWindow(createStruct);
				}
				else
				{
					return base.CreateInputWindow(data, createStruct);
				}
			}

			public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
			{
				return "";
			}

			public override string GetSortString(PropertyObject obj)
			{
				return "";
			}

			public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
			{
				return true;
			}

			public override long GetNumericValue(VariablesViewData data, TIWValueArgs args)
			{
				if ((data as WatchExpressionData).Evaluator.WatchExpression.UseScopingContext)
					return 1;
				else
					return 0;
			}

			public override bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
			{
				WatchView view = data.VariablesViewControl as WatchView;
				WatchExpressionData watchData = data as WatchExpressionData;
				if (dwValue == 1)
				{
					// An unsaved file has an empty path, so its display name serves as the scope
					// key.
					string path = view.EvaluationContext.SequenceFile.Path;
					// If sequence isn't saved, then the Path is empty, but we should go ahead and record whichever string
					// will be unique to this sequence.
					if (path == string.Empty)
					{
						path = view.EvaluationContext.SequenceFile.AsPropertyObjectFile().DisplayName;
					}
					string seqName = view.EvaluationContext.Sequence.Name;
					watchData.Evaluator.WatchExpression.SequenceScope = seqName;
					watchData.Evaluator.WatchExpression.SequenceFileScope = path;
					watchData.Evaluator.WatchExpression.UseScopingContext = true;
				}
				else
				{
					watchData.Evaluator.WatchExpression.UseScopingContext = false;
					watchData.Evaluator.WatchExpression.SequenceScope = "";
					watchData.Evaluator.WatchExpression.SequenceFileScope = "";
				}
				// Changing the scope can hide or show watches, so the view is rebuilt.
				view.RefreshView(WatchViewState.Rebuild);
				return true;
			}

			public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
			{
				return null;
			}

			public override bool SetObjectValue(VariablesViewData data, object str, TIWValueArgs args)
			{
				return false;
			}
		}
		#endregion
		#endregion

		public class WatchViewData : ExecutionViewData
		{
			public WatchViewData(PropertyObject propertyObject, WatchView view)
				: base(null, propertyObject, view)
			{ }

			public override IEnumerable<Data> GetChildrenExpandedByDefault()
			{
				// Don't want any of the children exapned by default.
				return new Data[0];
			}
			/// <summary>
			/// Top-level watch rows accept no children themselves.
			/// </summary>
			public override bool AcceptsInsertions
			{
				get
				{
					// Insertion needs a connected execution and the privilege to edit runtime
					// variables.
					return (VariablesViewControl as WatchView).IsConnected
						&& (VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables"));
				}
			}

			/// <summary>
			/// Return the file associated with the WatchView (always null).
			/// </summary>
			public override PropertyObjectFile File
			{
				get { return null; }
			}

			public override Data GetMatchingChildData(string identifier, int index)
			{
				VariablesViewData child = base.GetMatchingChildData(identifier, index) as VariablesViewData;
				// A negative index means no position hint, so children are searched by identifier
				// alone. When several match, the last one wins.
				if (child == null && index < 0)
				{
					for (int i = 0; i < GetNumChildren(); i++)
					{
						if ((GetChild(i) as VariablesViewData).Identifier == identifier)
							child = GetChild(i) as VariablesViewData;
					}
				}
				return child;
			}
			public override bool AcceptsDataObjectForInsertion(System.Windows.Forms.IDataObject dataObject)
			{
				DataFormats.Format watchFormat = DataFormats.GetFormat(WatchExpressionClipboardFormat);
				return AcceptsInsertions
					&& (dataObject.GetDataPresent(watchFormat.Name)
					|| dataObject.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Watch Binary").Name));
			}

			public override IUndoItem InsertData(System.Windows.Forms.IDataObject data, int insertionIndex)
			{
				try
				{
					// With insert-below, the target moves one down, but never past the last child,
					// which is the insertion line.
					if (VariablesViewNet.InsertBelow && insertionIndex < GetNumChildren() - 1)
					{
						// Set the insert location to the index after this index
						insertionIndex++;
					}

					// The new watches go before this child. If it is the insertion line, they are
					// appended at the end.
					WatchExpressionData ChildToInsertBefore = this.GetChild(insertionIndex) as WatchExpressionData;

					DataFormats.Format watchFormat = DataFormats.GetFormat(WatchExpressionClipboardFormat);
					int numExpressions = 0;
					if (data.GetDataPresent(watchFormat.Name))
					{
						// Inserting watch 
						PropertyObject[] objs = null;
						TypeUsageList typeList;
						MemoryStream stream = data.GetData(watchFormat.Name) as MemoryStream;
						// The stream holds UTF-16 bytes written by CreateDataObjectForCopy, and is
						// decoded with the same encoding.
						byte[] buffer = new byte[stream.Length];
						stream.Read(buffer, 0, (int)stream.Length);
						UnicodeEncoding UEncode = new UnicodeEncoding();
						string serializedData = UEncode.GetString(buffer);
						objs = VariablesViewControl.Engine.UnserializeObjectsAndTypes(serializedData, out typeList, 0, TypeConflictHandlerTypes.TypeConflictHandler_UseExisting);

						if (ChildToInsertBefore.IsInsertionLine)
						{
							(VariablesViewControl as WatchView).InsertWatchRange(null, objs);
						}
						else
						{
							(VariablesViewControl as WatchView).InsertWatchRange(ChildToInsertBefore.Evaluator.WatchExpression, objs);
						}
						numExpressions = objs.Length;
					}
					else if (data.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Watch Binary").Name))
					{
						// Inserting value object 

						#region Sending value objects as strings

						string serializedData = data.GetData("SeqEditor Variable Watch Binary") as string;

						// Each line of the dragged text becomes one watch. The view is rebuilt
						// once at the end instead of once per watch.
						string[] expressions = serializedData.Split(new char[] { '\n' });

						WatchView localWatchView = VariablesViewControl as WatchView;
						if (ChildToInsertBefore.IsInsertionLine)
						{
							foreach (string expression in expressions)
							{
								localWatchView.InsertNewWatch(null, expression, InsertOptions.DoNotRebuild);
							}
						}
						else
						{
							foreach (string expression in expressions)
							{
								localWatchView.InsertNewWatch(ChildToInsertBefore.Evaluator.WatchExpression, expression, InsertOptions.DoNotRebuild);
							}
						}

						localWatchView.RefreshView(WatchViewState.Rebuild);
						numExpressions = expressions.Length;
						#endregion
					}

					VariablesViewControl.SelectedRows.Clear();
					int rowNum = ChildToInsertBefore.GetRow();
					// One row is highlighted per inserted expression, starting at the row of the
					// insertion target.
					for (int i = 0; i < numExpressions; i++)
					{
						VariablesViewControl.SelectedRows.SetRowHilite(rowNum + i, true);
					}

					VariablesViewControl.WndPropertyPanel.SetFocusCell((int)rowNum, 0);
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					MiscUtil.DisplayException(VariablesViewControl.Engine, e);
				}
				return null;
			}

			protected override String GetIdentifierForPropertyObject(PropertyObject obj)
			{
				WatchExpression watch = obj as WatchExpression;
				if (watch != null)
					return watch.UniqueWatchId;
				return base.GetIdentifierForPropertyObject(obj);
			}
		}

		public class WatchExpressionData : ExecutionViewData
		{
			public bool mContainsDummyCachedObject = false;
			public List<int> mCachedExpressionColumnImages = null;
			/**********************/
			// Members
			/**********************/

			/// <summary>
			/// Caches the expression text box string.
			/// </summary>
			public string mCachedExpressionColumnValue = string.Empty;
			/// <summary>
			/// Caches the value column display string.
			/// </summary>
			public string mCachedValueColumnValue = string.Empty;
			/// <summary>
			/// Caches the Type column.
			/// </summary>
			public string mCachedTypeColumnValue = string.Empty;

			/// <summary>
			/// The message of an exception raised while getting the value.
			/// </summary>
			private string mEvaluationException = string.Empty;
			private bool mValueChanged = false;
			private bool mValueModifiedByUser = false;
			/// <summary>
			/// True if this data is a sub property of an evaluated watch expression.
			/// </summary>
			private bool mIsSubProperty = true;
			private string mDisplayExpression = string.Empty;
			private PropertyObject mPreviousValueObject = null;
			private PropertyObject mCurrentValueObject = null;
			private string mTypeDisplayString = string.Empty;
			private string mBreakPointTypeDisplayString = string.Empty;
			private VariablesViewData.CachedBool mIsLocked = null;

			// Children Data Members
			private WatchEvaluator mEvaluator;

			public override PropertyObject GetChildPropertyObject(ref int num, out bool childIsInsertionLine, out bool childIsArrayElement, out bool childIsReferencedObject, out int numberOfDimensions)
			{
				if ((VariablesViewControl as WatchView).CanAccessPropertyObjects)
				{
					return base.GetChildPropertyObject(ref num, out childIsInsertionLine, out childIsArrayElement, out childIsReferencedObject, out numberOfDimensions);
				}

				// Without an evaluation context, mark this data and its parents as holding a placeholder child.
				for (WatchExpressionData data = this; data != null; data = data.GetParentData() as WatchExpressionData)
				{
					data.mContainsDummyCachedObject = true;
				}
				childIsInsertionLine = false;
				childIsArrayElement = false;
				childIsReferencedObject = false;
				numberOfDimensions = 0;
				return (VariablesViewControl as WatchView).DummyCachedObject;
			}

			#region Evaluation Properies

			/// <summary>
			/// True if the watch expression was evaluated and the evaluation did not fail.
			/// </summary>
			public bool EvaluationSucceeded
			{
				get
				{
					return Evaluator.Evaluated && (!Evaluator.EvaluationFailed);
				}
			}

			/// <summary>
			/// If an exception occurs during evaluation (e.g. division by 0). The evaluation exception prevents the watch view from expanding/freezing when
			/// invalid expressions occur.
			/// </summary>
			public string EvaluationException
			{
				set
				{
					mEvaluationException = value;
				}
				get
				{
					return mEvaluationException;
				}
			}
			#endregion

			internal bool IsSubProperty
			{
				get { return mIsSubProperty; }
			}

			/// <summary>
			/// If any member's of a watch expression change (or the expression itself), the value change flag needs to be set.
			/// </summary>
			public bool ValueChanged
			{
				get
				{
					return mValueChanged;
				}
				set
				{
					mValueChanged = value;
				}
			}

			/// <summary>
			/// If the user changes the value of a watch expression, the value modified flag needs to be set.
			/// </summary>
			public bool ValueModifiedByUser
			{
				get
				{
					return mValueModifiedByUser;
				}
				set
				{
					mValueModifiedByUser = value;
				}
			}

			#region Watch Expression Specific Accessors
			/// <summary>
			/// Accesses the Watch Expressions's Expression member
			/// </summary>
			public string DisplayExpression
			{
				get
				{
					return mDisplayExpression;
				}
				set
				{
					mDisplayExpression = value;
				}
			}

			/// <summary>
			/// Accesses the property object stored in the previous evaluation context for the watch expression.
			/// </summary>
			public PropertyObject PreviousValueObject
			{
				get
				{
					return mPreviousValueObject;
				}
				set
				{
					mPreviousValueObject = value;
				}
			}

			/// <summary>
			///  Accesses the property object stored in the most recent evaluation for the watch expression.
			/// </summary>
			public PropertyObject CurrentValueObject
			{
				get
				{
					return mCurrentValueObject;
				}
				set
				{
					mCurrentValueObject = value;
				}
			}

			/// <summary>
			/// Accesses the WatchExpression's TypeDisplayString which denotes the Type column's string
			/// </summary>
			public string TypeDisplayString
			{
				set
				{
					mTypeDisplayString = value;
				}
				get
				{
					return mTypeDisplayString;
				}
			}

			/// <summary>
			/// Accesses the WatchExpression's BreakPointTypeDisplayString which denotes the BreakPoint column's string
			/// </summary>
			public string BreakPointTypeDisplayString
			{
				set
				{
					mBreakPointTypeDisplayString = value;
				}
				get
				{
					return mBreakPointTypeDisplayString;
				}
			}

			/// <summary>
			/// Accesses the breakpoint type of the watch expression.
			/// </summary>
			public WatchExpressionBreakType BreakPointType
			{
				get
				{
					return Evaluator.WatchExpression.BreakpointType;
				}

				set
				{
					Evaluator.WatchExpression.BreakpointType = value;
					BreakPointTypeDisplayString = GetBreakpointTypeString(value);
				}
			}
			#endregion

			public override void DoPaste()
			{
				int index = 0;
				VariablesViewData parentData = GetParentData() as VariablesViewData;
				index = this.Index;
				if (parentData.AcceptsCurrentClipboardDataForInsertion())
				{
					IDataObject dataObj = Clipboard.GetDataObject();
					parentData.InsertData(dataObj, index);
				}
			}

			public override bool IsLocked
			{
				get
				{
					// Computed once and cached. The result does not change until this data object
					// is rebuilt.
					if (mIsLocked == null)
					{
						bool result = false;
						bool foundAContextAssociatedWithThisWatchExpression = false;
						if (Evaluator != null)
						{
							// Locked if I am a sequence file based global.
							PropertyObject propObj = base.PropertyObject.GetPropertyObject("", 0);
							SequenceContext matchingSequenceContext = null;
							// Look for the parent file global property object and compare it with the file globals
							// of the scoping context of the watch expression.
							while (matchingSequenceContext == null && propObj != null)
							{
								if (propObj.GetPropertyObject("", 0).Name == "FileGlobalDefaults")
								{
									// The watch's own scoping context takes precedence over the
									// view's context when the engine returns one.
									SequenceContext scopingContext = Evaluator.WatchView.EvaluationContext;
									SequenceContext SpecificContext = Evaluator.WatchExpression.GetScopingContext(Evaluator.WatchView.EvaluationContext);
									if (SpecificContext != null)
									{
										scopingContext = SpecificContext;
									}

									if (propObj.GetPropertyObject("", 0) == scopingContext.FileGlobals.GetPropertyObject("", 0))
									{
										matchingSequenceContext = scopingContext;
									}
									foundAContextAssociatedWithThisWatchExpression = true;
									break;
								}
								propObj = propObj.Parent;
							}

							if (matchingSequenceContext != null && foundAContextAssociatedWithThisWatchExpression)
							{
								PropertyObjectFile matchingFile = matchingSequenceContext.SequenceFile as PropertyObjectFile;
								// Locked only when the owning file is locked and its Protection
								// equals MemoryProtection.
								result = matchingFile.Locked && matchingFile.Protection == MemoryProtection;
							}
						}
						mIsLocked = new VariablesViewData.CachedBool(result || base.IsLocked);
					}
					return mIsLocked.Value;
				}
			}
			public string NumericFormat
			{
				get
				{
					if (mIsSubProperty)
					{
						// Sub-properties inherit the numeric format of their nearest top-level
						// watch, found through the parent chain.
						WatchExpressionData watchExpressionData = GetParentData() as WatchExpressionData;
						return watchExpressionData.NumericFormat;
					}
					else
					{
						return Evaluator.WatchExpression.NumericFormat;
					}
				}
			}
			/// <summary>
			/// Access the Evaluator that is used to evaluate this watch expression.
			/// </summary>
			public WatchEvaluator Evaluator
			{
				get
				{
					return mEvaluator;
				}
				set
				{
					mEvaluator = value;
				}
			}

			public override bool IsRenameable
			{
				get
				{
					return (VariablesViewControl as WatchView).CanAccessPropertyObjects;
				}
			}

			public override bool IsCuttable
			{
				get
				{
					return IsDeletable && IsCopyable;
				}
			}

			public override bool IsCopyable
			{
				get
				{
					return !IsInsertionLine && (VariablesViewControl as WatchView).CanAccessPropertyObjects;
				}
			}

			public override bool IsDeletable
			{
				get
				{
					return (!IsInsertionLine)
						&& (!IsSubProperty)
						&& Evaluator.WatchView.ExecutionPaused
						&& VariablesViewControl.Engine.CurrentUserHasPrivilege("EditRuntimeVariables");
				}
			}

			/// <summary>
			/// Returns true if the string is empty (zero width values)
			/// </summary>
			/// <param name="expression">The expression to evaluate</param>
			/// <returns>Returns true if the expression string is empty</returns>
			public static bool IsExpressionEmpty(string expression)
			{
				expression = expression.TrimStart();
				// Only leading whitespace is trimmed, so "  " counts as empty and "  x" does not.
				// A null expression throws.
				return (expression.Length == 0);
			}

			public override Data GetMatchingChildData(string identifier, int index)
			{
				VariablesViewData child = base.GetMatchingChildData(identifier, index) as VariablesViewData;
				if (child == null && index < 0)
				{
					for (int i = 0; i < GetNumChildren(); i++)
					{
						if ((GetChild(i) as VariablesViewData).Identifier == identifier)
							child = GetChild(i) as VariablesViewData;
					}
				}
				return child;
			}

			public override int GetNumChildren()
			{
				int child = base.GetNumChildren();
				// A node whose only child is the insertion line reports no children, so it is not
				// shown as expandable.
				if (child == 1 && base.HasInsertionLine == true)
				{
					child = 0;
				}
				return child;
			}

			public override IEnumerable<Data> GetChildrenExpandedByDefault()
			{
				// Don't want any of the children exapned by default.
				return new Data[0];
			}

			public override string Identifier
			{
				get
				{
					if (IsInsertionLine)
					{
						return string.Empty;
					}
					if (!IsSubProperty)
					{
						return Evaluator.WatchExpression.UniqueWatchId;
					}
					if (PropertyObject != null)
					{
						return GetIdentifierForPropertyObject(PropertyObject);
					}
					return string.Empty;
				}
			}
			public static string GetBreakpointTypeString(NationalInstruments.TestStand.Interop.API.WatchExpressionBreakType breakType)
			{
				switch (breakType)
				{
					case NationalInstruments.TestStand.Interop.API.WatchExpressionBreakType.WEBreakType_NoBreak:
						return MainForm.RString("WATCH_VIEW_CONTROL", "BREAKTYPE_NONE_LABEL");
					case NationalInstruments.TestStand.Interop.API.WatchExpressionBreakType.WEBreakType_OnChange:
						return MainForm.RString("WATCH_VIEW_CONTROL", "BREAKTYPE_ONCHANGE_LABEL");
					case NationalInstruments.TestStand.Interop.API.WatchExpressionBreakType.WEBreakType_WhenTrue:
						return MainForm.RString("WATCH_VIEW_CONTROL", "BREAKTYPE_WHENTRUE_LABEL");
					default:
						// this case should not happen
						return "";
				}
			}

			public static ValuePair[] GetBreakpointTypeComboInfo()
			{
				return new ValuePair[]{
					new ValuePair(GetBreakpointTypeString(WatchExpressionBreakType.WEBreakType_NoBreak),
						(int)WatchExpressionBreakType.WEBreakType_NoBreak),
					new ValuePair(GetBreakpointTypeString(WatchExpressionBreakType.WEBreakType_OnChange),
						(int)WatchExpressionBreakType.WEBreakType_OnChange),
					new ValuePair(GetBreakpointTypeString(WatchExpressionBreakType.WEBreakType_WhenTrue),
						(int)WatchExpressionBreakType.WEBreakType_WhenTrue),
				};
			}


			/// <summary>
			/// Checks if two property objects are equal
			/// </summary>
			/// <param name="newObject">The new property object</param>
			/// <param name="backupObject">An equivalent but cloned object in case the user changes what the original object points to</param>
			/// <param name="oldObject">The old property object</param>
			/// <returns></returns>
			public static bool HasValueChanged(PropertyObject newObject, PropertyObject backupObject, PropertyObject oldObject)
			{
				try
				{
					// When cloning the new value failed, it is null, and the live object passed as
					// backup is compared instead.
					if (newObject != null)
					{
						return (!newObject.IsEqualTo(oldObject, CompareValueOptions));
					}
					return (!backupObject.IsEqualTo(oldObject, CompareValueOptions));
				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}
				return false;
			}

			#region WatchExpressionData Construction
			public WatchExpressionData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl)
				: base(parentData, thisPropertyObject, variablesViewControl)
			{
				// The snapshot is taken only while a context is available. If cloning fails, the
				// live object stands in as both previous and current value.
				if ((PropertyObject != null) && (variablesViewControl as WatchView).CanAccessPropertyObjects)
				{
					try
					{
						mPreviousValueObject = PropertyObject.Clone("", CloneValueOptions);
						mCurrentValueObject = mPreviousValueObject;
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						mPreviousValueObject = PropertyObject;
						mCurrentValueObject = mPreviousValueObject;
					}
				}
			}

			internal WatchExpressionData(VariablesViewData parentData, 
				PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl,
				WatchEvaluator evaluator)
				: base(parentData, thisPropertyObject, variablesViewControl)
			{
				mIsSubProperty = false;
				mEvaluator = evaluator;
				// No snapshot is taken when the row is backed by the watch expression itself,
				// which happens before its first successful evaluation.
				if (!(PropertyObject is WatchExpression) && (PropertyObject != null) && mEvaluator.WatchView.CanAccessPropertyObjects)
				{
					try
					{
						mPreviousValueObject = PropertyObject.Clone("", CloneValueOptions);
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						PreviousValueObject = PropertyObject;
					}
					CurrentValueObject = PreviousValueObject;
				}
			}

			// Copy Construction
			public WatchExpressionData(WatchExpressionData dataCopy, PropertyObject newThisPropertyObject)
				: base(dataCopy.GetParentData() as VariablesViewData, newThisPropertyObject, dataCopy.VariablesViewControl)
			{
				// The copy keeps the evaluator and both value snapshots, so change history
				// survives a rebuild.
				this.IsArrayElement = dataCopy.IsArrayElement;
				this.Index = dataCopy.Index;
				BreakPointTypeDisplayString = dataCopy.BreakPointTypeDisplayString;
				mDisplayExpression = dataCopy.mDisplayExpression;
				mTypeDisplayString = dataCopy.mTypeDisplayString;
				mEvaluator = dataCopy.Evaluator;
				mValueChanged = dataCopy.ValueChanged;
				mPreviousValueObject = dataCopy.PreviousValueObject;
				mCurrentValueObject = dataCopy.CurrentValueObject;
				mIsSubProperty = dataCopy.mIsSubProperty;
			}

			public override void Dispose()
			{
				if (mEvaluator != null)
				{
					mEvaluator.Dispose();
				}
				mPreviousValueObject = null;
				mCurrentValueObject = null;
				base.Dispose();
			}
			#endregion

			/// <summary>
			/// Called from the watch view to release evaluation values once execution is terminated so the memory can clear.
			/// </summary>
			public void ReleaseValues()
			{
				mPreviousValueObject = null;
				mCurrentValueObject = null;

				// Only expanded children hold created data that needs releasing.
				if (!IsLeaf() && (IsExpanded()))
				{
					foreach (WatchExpressionData child in GetCreatedChildren())
					{
						child.ReleaseValues();
					}
				}
			}

			/// <summary>
			/// Gets the string used when displaying the watch expression Value, also accounting for Properties and things that can't be evaluated.
			/// </summary>
			public string GetValueDisplayString(bool forClipboard = false)
			{
				// A top-level watch shows its value only after it evaluated cleanly. Otherwise the
				// error text below is shown.
				if (mIsSubProperty || (EvaluationSucceeded && (EvaluationException == string.Empty)))
				{
					if (IsInsertionLine)
					{
						return "";
					}

					if (IsArray)
					{
						// On screen an array shows an empty cell. For the clipboard, each element
						// goes on its own line.
						if (!forClipboard)
						{
							return "";
						}
						// Iterate through all the array elements and add them to the display string.
						StringBuilder valueListStr = new StringBuilder(1024);
						PropertyObject arrayPropertyObject = PropertyObject;
						int numElts = arrayPropertyObject.GetNumElements();
						bool hasNumericFormat = VariablesViewNet.HasNumericFormat(arrayPropertyObject.Type.ElementType.ValueType);
						for (int i = 0; i < numElts; ++i)
						{
							string val = String.Empty;
							PropertyObject curElt = arrayPropertyObject.GetPropertyObjectByOffset(i, 0);
							if (hasNumericFormat)
							{
								val = curElt.GetFormattedValue("", NumericFormattedValueOptions, NumericFormat, false, "");
							}
							else
							{
								val = curElt.GetFormattedValue("", DefaultFormattedValueOptions, "", true, "");
							}
							valueListStr.Append(val);
							if (i != (numElts - 1))
							{
								valueListStr.Append("\r\n");
							}
						}

						return valueListStr.ToString();
					}
					// Not an array
					try
					{
						string val = string.Empty;
						if (PropertyValueTypes.PropValType_Reference != PropertyValueType)
						{
							if (VariablesViewNet.HasNumericFormat(PropertyValueType))
							{
								val = PropertyObject.GetFormattedValue("", NumericFormattedValueOptions, NumericFormat, false, "");
							}
							else
							{
								val = PropertyObject.GetFormattedValue("", DefaultFormattedValueOptions, "", true, "");
							}
						}
						else
						{
							// References show their display name instead of a formatted value.
							string displayType;
							PropertyObject.GetDisplayNames("", 0, out displayType, out val);
						}

						return val;
					}
					catch (Exception e)
					{
						// This can happen if, say, Description is null.
						EvaluationException = e.Message;
						// Recording the message makes later reads return it. The input windows are
						// rebuilt so editing reflects the error.
						VariablesViewControl.WndPropertyPanel.RecreateInputWindows();
						InvalidateRow();
					}
				}

				if (Evaluator.EvaluationFailed)
				{
					return Evaluator.ErrorInfo;
				}

				if (EvaluationException != string.Empty)
				{
					return EvaluationException;
				}
				
				return "";
			}

			/// <summary>
			/// Updates the Value Changed flag by updating internal member values and also does a value changed check on the property objects
			/// </summary>
			/// <param name="parentValueChanged">Identifies whether any parents changed. Look at ValueChanged flag itself.</param>
			/// <param name="checkCurrentValueAgainstOldValue">Compares old value against new value regardless of the value of mValueModifiedByUser</param>
			/// <param name="newValueObject">The new value object obtained from evaluation</param>
			/// <param name="currentValueObject">The value object from the most recent evaluation</param>
			/// <param name="oldPreviousObj">The old previous value object</param>
			/// <returns></returns>
			#region UpdateValueChanged
			public bool UpdateValueChanged(bool parentValueChanged, bool checkCurrentValueAgainstOldValue, PropertyObject newValueObject, PropertyObject currentValueObject, PropertyObject oldPreviousObj)
			{
				bool itemChanged = false;
				// A container counts as changed when it gains a value for the first time, meaning
				// there was no current object before.
				bool containerChanged = (currentValueObject == null) && (newValueObject != null);
				if (mIsSubProperty || EvaluationSucceeded)
				{
					// Clone the new value, unless it is of Type Container.
					// In these cases, the object has already been cloned so don't clone again.
					PropertyObject clonedNewVO = null;
					try
					{
						// The new value is cloned so that later runtime changes to it do not alter
						// the snapshot. If cloning fails, null is stored and comparisons fall back
						// to the uncloned object.
						clonedNewVO = newValueObject.Clone("", CloneValueOptions);
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						clonedNewVO = null;
					}

					// An explicit check, or a value the user just edited, shifts the history: the
					// old current object becomes the previous one and the clone becomes current.
					if (checkCurrentValueAgainstOldValue || ValueModifiedByUser)
					{
						if (currentValueObject != null)
						{
							itemChanged = HasValueChanged(clonedNewVO, newValueObject, currentValueObject);
							mPreviousValueObject = currentValueObject;
						}
						mCurrentValueObject = clonedNewVO;
						ValueModifiedByUser = false;
					}
					else
					{
						// Don't check the old backup object for valueChanged
						if (oldPreviousObj != null)
						{
							//if any of the parents have changed, we have to update the value to check if the only real change was uncovered(E.g: Watch = DataItem; DataItem = 10)
							if (parentValueChanged)
							{
								itemChanged = HasValueChanged(clonedNewVO, newValueObject, oldPreviousObj);
							}
							mPreviousValueObject = oldPreviousObj;
						}
						// An existing current snapshot is kept. The clone only fills the slot when
						// there was none.
						mCurrentValueObject = (currentValueObject != null) ? currentValueObject : clonedNewVO;
					}
				}
				mValueChanged = itemChanged;
				return (itemChanged | containerChanged);
			}
			#endregion

			/// <summary>
			/// Clears watch expression dataChanged flags recursively.
			/// </summary>
			/// <param name="releaseValueObjects">Clears PreviousValueObject and CurrentValueObject if true.</param>
			public void ClearValueChanged(bool releaseValueObjects)
			{
				mValueChanged = false;
				if (releaseValueObjects)
				{
					mPreviousValueObject = null;
					mCurrentValueObject = null;
				}
				else
				{
					mPreviousValueObject = mCurrentValueObject;
				}

				if (!IsLeaf())
				{
					foreach (WatchExpressionData child in GetCreatedChildren())
					{
						child.ClearValueChanged(releaseValueObjects);
					}
				}
			}

			/// <summary>
			/// Displayes the Properties dialog.
			/// </summary>
			/// <returns>Returns true if the value has been changed.</returns>
			public bool DisplayPropertiesDialog()
			{
				bool modified = false;
				WatchView owningWatchView = VariablesViewControl as WatchView;
				if (!IsInsertionLine && (owningWatchView.CanAccessPropertyObjects))
				{
					int result = 0;
					int flags = PropertiesDialogOptions;
					PropertyObject obj = PropertyObject;
					// Add read-only flag to owning local/param if is.
					if (!(IsEditable) && ((PropertyObject.GetFlags("", 0) & NotEditablePropertyFlag) != 0))
					{
						flags |= ReadOnlyEditFlag;
					}
					string numFormat = obj.NumericFormat;
					if (VariablesViewNet.HasNumericFormat(PropertyValueType))
					{
						try
						{
							// Clone the object if it is a 'leaf' one, so we don't change the NumericFormat of the actual datatype
							obj = PropertyObject.Clone("", CloneForDialogOptions);
							obj.NumericFormat = NumericFormat;

							// If we are a property and that property is in an array then we have to specify
							// that the property passed in is in an array so the proper value can be displayed
							if (NationalInstruments.TestStand.TSUtils.MiscUtil.IsArrayElement(PropertyObject))
							{
								obj.SetFlags("", 0, obj.GetFlags("", 0) | InArrayPropertyFlag);
							}
						}
						catch (System.Runtime.InteropServices.COMException)
						{
							// If something goes wrong just use the original object
							obj = PropertyObject;
						}
					}

					result = obj.DisplayPropertiesDialog("", null, flags);
					modified = ((result & PropertiesDialogValueModified) != 0);
					if (NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet.HasNumericFormat(PropertyValueType) && (obj != PropertyObject))
					{
						// Restore previous NumericFormat
						obj.NumericFormat = numFormat;
						if (modified)
						{
							String val = obj.GetValString("", CoerceValueOptions);
							PropertyObject.SetValString("", CoerceValueOptions, val);
						}
					}
				}

				return modified;
			}

			public override InsertionType GetInsertionPolicy(InsertionAttributes insertAttributes)
			{
				InsertionType type = InsertionType.InsertType_None;
				if ((GetParentData() as VariablesViewData).AcceptsInsertions)
				{
					type = InsertionType.InsertType_Context;
				}
				// The first row gets a new-item insertion instead of a context insertion.
				if (type == InsertionType.InsertType_Context && this.GetRow() == 0)
				{
					type = InsertionType.InsertType_New;
				}
				return type;
			}

			public override void QueryDragEffect(DragEventArgs drgEvent)
			{
				VariablesViewData dropParentData = null;
				if (this == VariablesViewControl.Root)
				{
					dropParentData = this;
				}
				else
				{
					dropParentData = GetParentData() as VariablesViewData;
				}

				// Copy is allowed only for variable drag data. Watch data that is accepted leaves
				// the effect as it was set by the caller.
				if (dropParentData.AcceptsDataObjectForInsertion(drgEvent.Data))
				{
					DataFormats.Format format = DataFormats.GetFormat("SeqEditor Variable Watch Binary");
					if (drgEvent.Data.GetDataPresent(format.Name))
					{
						drgEvent.Effect = DragDropEffects.Copy;
					}
				}
				else
				{
					drgEvent.Effect = DragDropEffects.None;
				}

				// If we have dragged data we do not want to allow dragging onto the original parent
				if (VariablesViewNet.DraggedData != null)
				{
					foreach (Data data in VariablesViewNet.DraggedData)
					{
						if (this == data)
						{
							drgEvent.Effect = DragDropEffects.None;
						}
					}
				}
			}

			public override bool AcceptsInsertions
			{
				get
				{
					return false;
				}
			}

			public override bool IsGroupName
			{
				get
				{
					return false;
				}
			}

			public override bool GetIsEditable( bool excludeFlags, bool excludeAliases )
			{
				PropertyObject[] objects = new PropertyObject[] { PropertyObject };
					
				if ( !IsInsertionLine
					&& VariablesViewControl.Engine.CurrentUserHasPrivilege( "EditRuntimeVariables" )
					&& VariablesViewControl.OnCanEditFile( new EditingFileEventArgs( this, EditKinds.EditKind_ModifyValue, objects ) )
					&& !IsShared )
				{
					if ( excludeAliases || !IsAlias )
					{
						// With excludeFlags set, the read-only flag on the object is ignored.
						return excludeFlags || ( ( PropertyObject.GetFlags( "", 0 ) & ReadOnlyPropertyFlag ) == 0 );
					}
				}
				return false;
			}

			public PropertyRepresentations GetEditNumericFormatRepresentation()
			{
				if (!IsSubProperty && EvaluationSucceeded)
				{
					PropertyObjectType typeInfo = PropertyObject.Type;
					if ((typeInfo.ValueType == PropertyValueTypes.PropValType_Number)
						|| ((typeInfo.ValueType == PropertyValueTypes.PropValType_Array)
						&& (typeInfo.ElementType.ValueType == PropertyValueTypes.PropValType_Number)))
					{
						return PropertyObject.GetPropertyObject("", 0).Type.Representation;
					}
				}
				// Anything that is not a number or a numeric array is edited as a double.
				return PropertyRepresentations.PropRep_Double;
			}

			public override bool CanEditNumericFormat
			{
				get
				{
					if (IsSubProperty)
					{
						return base.CanEditNumericFormat;
					}
					else if (EvaluationSucceeded)
					{
						// For an array, GetDimensions replaces this with the element type.
						// Containers are always offered, because their members may need a format.
						PropertyValueTypes typeNeedingFormat = PropertyValueTypes.PropValType_Container;
						if (IsArray)
						{
							string lowerBounds;
							string upperBounds;
							int numDimensions;
							PropertyObject.GetDimensions("", 0, out lowerBounds, out upperBounds, out numDimensions, out typeNeedingFormat);
						}
						if (VariablesViewNet.HasNumericFormat(PropertyValueType)
							|| (PropertyValueType == PropertyValueTypes.PropValType_Container)
							|| ((IsArray) && VariablesViewNet.HasNumericFormat(typeNeedingFormat)))
						{
							return IsEditable;
						}
					}
					return false;
				}
			}
		}


		public class WatchEvaluator : IDisposable
		{
			/**********************/
			// Members
			/**********************/

			// Not a valid value until Evaluate is called.
			private PropertyObject mValue;
			private WatchExpressionData mWatchExpressionData;

			private bool mEvaluated = false;
			private bool mEvaluationFailed = false;
			private string mErrorInfo = String.Empty;
			private WatchView mWatchView;
			private WatchExpression mWatchExpression;

			public bool Evaluated
			{
				get
				{
					return mEvaluated;
				}
			}

			public bool EvaluationFailed
			{
				get
				{
					return mEvaluationFailed;
				}
			}

			public string ErrorInfo
			{
				get
				{
					return mErrorInfo;
				}
			}

			public WatchView WatchView
			{
				get
				{
					return mWatchView;
				}
			}

			public WatchExpression WatchExpression
			{
				get
				{
					return mWatchExpression;
				}
			}


			/**********************/
			// Member Functions
			/**********************/
			public WatchEvaluator(WatchExpression watch, WatchView view)
			{
				mWatchView = view;
				mWatchExpression = watch;
			}

			public void Dispose()
			{
				mWatchExpression = null;
				mValue = null;
				if (null != mWatchExpressionData)
				{
					mWatchExpressionData.Dispose();
					mWatchExpressionData = null;
				}
			}

			public void ReleaseValues()
			{
				mValue = null;
				if (null != mWatchExpressionData)
				{
					mWatchExpressionData.ReleaseValues();
				}
			}

			public void CreateData()
			{
				PropertyObject createTemp = (mValue == null) ? (mWatchExpression as PropertyObject) : (mValue);
				mWatchExpressionData = new WatchExpressionData(mWatchView.WndPropertyPanel.RootObject as VariablesViewData, createTemp, mWatchView, this);
				(mWatchView.WndPropertyPanel.RootObject as VariablesViewData).InitializeChildData(mWatchExpressionData, mWatchExpressionData.GetIndex());
				mWatchExpressionData.DisplayExpression = mWatchExpression.Expression;
				mWatchExpressionData.BreakPointTypeDisplayString = WatchExpressionData.GetBreakpointTypeString(mWatchExpression.BreakpointType);
				if (mValue != null)
				{
					mWatchExpressionData.TypeDisplayString = mValue.GetTypeDisplayString("", 0);
				}
			}

			/// <summary>
			/// Checks the tree of mWatchExpressionData to see if the values have been changed and sets a flag and updates it.
			/// </summary>
			/// <param name="resetValueChange">Clears the value changed flag before evaluation to properly penetrate through the tree.</param>
			internal void UpdateData(bool resetValueChange, bool checkCurrentValueAgainstOldValue)
			{
				// Clearing the exception first lets a message left from an earlier failed read
				// disappear once the value is read again.
				mWatchExpressionData.EvaluationException = String.Empty;
				// Only a successful evaluation has a value to compare. A failed watch keeps the
				// tree that SetError already built.
				if (mEvaluated && !mEvaluationFailed)
				{
					bool valueChanged = mWatchExpressionData.ValueChanged;
					// A named-type value always takes the full rebuild path below, even when the
					// compare reports no change.
					bool containerChange = MiscUtil.GetPropertyObjectType(mValue) == PropertyValueTypes.PropValType_NamedType;
					bool containerChanged = mWatchExpressionData.UpdateValueChanged(true, checkCurrentValueAgainstOldValue, mValue,
						mWatchExpressionData.CurrentValueObject, mWatchExpressionData.PreviousValueObject);
					
					// In cases involving containers & references the rebuild has to be more comprehensive
					if ((containerChanged || mWatchExpressionData.ValueChanged) || containerChange || (mWatchExpressionData.mContainsDummyCachedObject))
					{
						RebuildData(mWatchExpressionData.ValueChanged, checkCurrentValueAgainstOldValue);
						if (resetValueChange)
						{
							mWatchExpressionData.ClearValueChanged(true);
						}
					}
					else if (valueChanged || resetValueChange)
					{
						// Reset the values if the value changed but nothing has changed.
						mWatchExpressionData.ClearValueChanged(resetValueChange);
					}
				}
			}

			/// <summary>
			/// Rebuilds a particular tree by ditching the old one and (Caching the values)
			/// </summary>
			/// <bug>
			/// 129713 - The watch view rebuilding is not affected by the refresh cosntraints on references and needs this change.
			/// </bug>
			private void RebuildData(bool valueChanged, bool checkCurrentValueAgainstOldValue)
			{
				// Before the first successful evaluation, the watch expression object itself backs
				// the row.
				PropertyObject createTemp = (mValue == null) ? (mWatchExpression as PropertyObject) : (mValue);
				// Input windows hold the old row data, so they are destroyed before that data is
				// replaced.
				mWatchExpressionData.VariablesViewControl.WndPropertyPanel.DestroyInputWindows();

				WatchExpressionData oldData = mWatchExpressionData;
				mWatchExpressionData = new WatchExpressionData(oldData, createTemp);
				(mWatchExpressionData.GetParentData() as VariablesViewData).InitializeChildData(mWatchExpressionData, oldData.Index);
				// The copy shares this evaluator. Detaching it from the old data keeps
				// oldData.Dispose below from disposing the evaluator still in use.
				oldData.Evaluator = null; // Clear this watch evaluator so it is not disposed twice.

				Data temp = mWatchExpressionData;
				mWatchExpressionData.GetParentData().ReplaceChild(mWatchExpressionData.Index, ref temp);
				mWatchExpressionData.VariablesViewControl.WndPropertyPanel.InvalidateProperty(mWatchExpressionData.GetRow(), -1);
				mWatchExpressionData.ValueChanged = valueChanged;
				// ReplaceChild can hand back null. In that case the watch has left the set and no
				// children are carried over.
				if (temp != null)
				{
					RebuildChildData(mWatchExpressionData, oldData, true, checkCurrentValueAgainstOldValue);
				}
				else
				{
					// Handle watch editing in variables view, in which case the watch has been removed from
					// set of watches.
					mWatchExpressionData = null;
				}

				// The old data is disposed only after its children have been copied across.
				oldData.Dispose();
			}

			private void RebuildChildData(WatchExpressionData newData, WatchExpressionData oldData, bool parentValueChanged, bool checkCurrentValueAgainstOldValue)
			{
				// Only children that were already created are carried over. Old children whose
				// index is past the new child count are dropped.
				if ((newData.GetNumChildren() > 0) && (oldData.GetNumChildren() > 0))
				{
					if (oldData.IsExpanded())
					{
						newData.Expand();
					}
					int index = 0;
					WatchExpressionData newChild = null;
					PropertyObject newPropObj = null;
					bool isInsertionLine;
					bool isArrayElement;
					bool isRef;
					int numDimensions;
					int childIndex = 0;
					foreach (WatchExpressionData child in oldData.GetCreatedChildren())
					{
						index = child.GetIndex();
						if (index < newData.GetNumChildren())
						{
							childIndex = index;
							newPropObj = ((VariablesViewData)newData).GetChildPropertyObject(ref childIndex, out isInsertionLine, out isArrayElement, out isRef, out numDimensions);

							// ditch the old one and (Cache) the evals.
							if (parentValueChanged)
							{
								// The old current and previous objects are compared against the
								// new child object, so change highlighting survives the rebuild.
								child.UpdateValueChanged(parentValueChanged, checkCurrentValueAgainstOldValue, newPropObj, child.CurrentValueObject, child.PreviousValueObject);
							}
							else if (checkCurrentValueAgainstOldValue)
							{
								child.ValueChanged = false;
							}

							newChild = new WatchExpressionData(child, newPropObj);
							((VariablesViewData)newData).InitializeChildData(newChild, childIndex, isInsertionLine, isArrayElement, isRef, numDimensions);

							Data replace = newChild;
							((VariablesViewData)newData).ReplaceChild(index, ref replace);

							// Reference children are always walked further, because their target
							// can change even when the reference itself compares equal.
							RebuildChildData(newChild, child, newChild.ValueChanged | isRef, checkCurrentValueAgainstOldValue);
						}
					}
				}
			}

			private void SetError(Exception e)
			{
				// Only the first failure in a row rebuilds the tree. Later failures just replace
				// the message.
				if (!mEvaluationFailed)
				{
					mEvaluationFailed = true;
					if (null == mWatchExpressionData)
					{
						CreateData();
					}
					else
					{
						// Rebuild the value to generate a EVAL_ERROR result or restore the original value
						RebuildData(true, false);
					}
					mWatchExpressionData.ClearValueChanged(true);
				}

				mErrorInfo = e.Message;

				// The source is appended in parentheses. For example, message "Bad" with source
				// "Engine" gives "Bad(Engine)".
				if (e.Source.Length > 0)
				{
					mErrorInfo += String.Format(System.Globalization.CultureInfo.InvariantCulture, "({0})",
						e.Source);
				}
			}

			public void Evaluate(SequenceContext context, bool doRefreshIfEvaluated)
			{
				string expr = mWatchExpression.Expression;

				// An empty or whitespace-only expression is never evaluated. Evaluated goes false
				// and any earlier mValue is kept.
				if (expr == String.Empty || WatchExpressionData.IsExpressionEmpty(expr))
				{
					mEvaluated = false;
					return;
				}

				try
				{
					// A missing context is raised as a COM error carrying the engine's code, so it
					// goes through the same catch and SetError path as a real evaluation error.
					if (context == null)
					{
						throw new System.Runtime.InteropServices.COMException(MainForm.RString("TE_ERRORS", "TE_EVALUATION_CONTEXT_NOT_AVAILABLE"), EvaluationContextNotAvailableErrorCode);
					}

					// Evaluated is set before the call, so a throw leaves the watch counted as
					// evaluated-but-failed rather than not evaluated.
					mEvaluated = true;
					mValue = mWatchExpression.Evaluate(context, 0);

					// Determine type of evaluation
					if (mWatchExpressionData != null)
					{
						mWatchExpressionData.TypeDisplayString = mValue.GetTypeDisplayString("", 0);
					}

					mEvaluationFailed = false;
				}
				catch (Exception e)
				{
					mValue = null;
					SetError(e);
				}

				if (doRefreshIfEvaluated) //We don't want to update VariableValue each time a VariableValue is updated, this would cause an infinite loop
				{
					MainForm.GetMainForm().RefreshAllViews(MainForm.GetMainForm().mWatchViewCtrl, RefreshInfoFlags.None);
				}
			}

			public WatchExpressionData GetEvaluatedData()
			{
				if (mWatchExpressionData == null)
				{
					// Data is created lazily on first request. The global refresh is skipped while
					// RefreshView is running, so views are not refreshed from inside their own
					// refresh.
					Evaluate(mWatchView.EvaluationContext, (mWatchView.ExecutionPaused) && (!mWatchView.mIsRefreshing));
					CreateData();
				}
				return mWatchExpressionData;
			}
		}    // End of Watch Evaluator Class
		#endregion


	}	// end of Watch View Class
} // End of Name Space
