/*
 * Connects the step settings panel to an execution view. The constructor wraps the view's live
 * selected steps and hands the wrapper to the base class through InitializeStepCollection. It also
 * subscribes to the view's SelectionChanged event, which is forwarded to OnSelectionChanged.
 * OnClose detaches the handler and drops the view reference, so GetEditContext then falls back to
 * the base context. Settings are reported read-only regardless of run state.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using System;
using NationalInstruments.TestStand.TSUtils;
using AxExecutionViewMgr = NationalInstruments.TestStand.Interop.UI.Ax.AxExecutionViewMgr;
using ApplicationMgr = NationalInstruments.TestStand.Interop.UI.ApplicationMgr;


namespace SeqEdit
{
    /// <summary>
    /// Handles behavior associated with StepSettings panel for a single ExecutionDocument
    /// </summary>
    /// <exclude />
    public class ExecutionStepSettingsEditManager : DocumentStepSettingsEditManagerBase, IDocumentStepSelectionManager
    {
        /// <summary>
        /// Set to null in OnClose; OnClose and GetEditContext test it for null before use.
        /// </summary>
        private AxExecutionViewMgr mExeViewMgr;
        private RuntimeSelectedStepsWrapper mSelectedStepsWrapper;

        public ExecutionStepSettingsEditManager(MainForm mainForm, ExecutionDocument executionDocument)
            : base(mainForm, executionDocument)
        {
            AxExecutionViewMgr exeMgr = executionDocument.mExecutionViewManager;
            ApplicationMgr appMgr = exeMgr.ApplicationMgr as ApplicationMgr;

            mExeViewMgr = exeMgr;
            // The wrapper reads the view's SelectedSteps object; its cached data is cleared by
            // ClearCachedData.
            mSelectedStepsWrapper = new RuntimeSelectedStepsWrapper(exeMgr.SelectedSteps);
            InitializeStepCollection(mSelectedStepsWrapper);
            // Paired with the removal in OnClose so the view stops calling into this manager once
            // the document closes.
            mExeViewMgr.SelectionChanged += new EventHandler(ExeViewMgr_SelectionChanged);
        }

		protected override void ClearCachedData()
		{
			// While selection-changed events are suspended, the wrapper keeps its cached step
			// data; the base cache is cleared in both cases.
			if (!SelectionChangedEventsSuspended)
				mSelectedStepsWrapper.ClearCachedData();
		    
			base.ClearCachedData();
		}

        public override void OnClose()
        {
            if (mExeViewMgr != null)
            {
                // Removing a newly built delegate works because delegates compare equal by target
                // object and method.
                mExeViewMgr.SelectionChanged -= new EventHandler(ExeViewMgr_SelectionChanged);
                mExeViewMgr = null; // to ensure no further callbacks to methods that don't exist
            }

            base.OnClose();
        }

        private void ExeViewMgr_SelectionChanged(object sender, System.EventArgs e)
        {
            OnSelectionChanged(EventArgs.Empty);
        }



        /// <summary>
        /// Returns true unconditionally, so the base class treats the settings of a running
        /// execution as not editable.
        /// </summary>
        protected override bool GetIsReadOnly()
        {
            return true;
        }

        protected override SequenceContext GetEditContext()
        {
            SequenceContext context = null;

            // The execution view supplies an edit context only when the execution is paused or stopped;
            // otherwise the base class context is used.
            if (mExeViewMgr != null && (mExeViewMgr.RunState == ExecutionRunStates.ExecRunState_Paused || mExeViewMgr.RunState == ExecutionRunStates.ExecRunState_Stopped))
            {
                context = mExeViewMgr.NewEditContext();
            }

            // Also covers a paused or stopped view whose NewEditContext returned null.
            if (context == null)
            {
                context = base.GetEditContext();
            }

            return context;
        }
    }
}
