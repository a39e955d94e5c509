/*
 * Connects the step settings panel to a sequence file view. The constructor wraps the view's
 * selected steps in an edit-time wrapper, registers the wrapper with the base class and subscribes
 * to the view's SelectionChanged event. Both that event and NotifyOfSequenceFileChanged end in
 * OnSelectionChanged, so a file change refreshes the panel as if the selection had changed.
 * OnClose unhooks the event and drops the view. Unlike the execution manager, this one asks the
 * view for an edit context whenever it is attached.
 */
using System;
using System.Diagnostics;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using AxSequenceFileViewMgr = NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr;
using ApplicationMgr = NationalInstruments.TestStand.Interop.UI.ApplicationMgr;

namespace SeqEdit
{
    /// <summary>
    /// Handles behavior associated with StepSettings panel for a single SequenceFileDocument.
    /// </summary>
    /// <exclude />
    public class SequenceFileStepSettingsEditManager : DocumentStepSettingsEditManagerBase, IDocumentStepSelectionManager
    {
        private EditTimeSelectedStepsWrapper mSelectedStepsWrapper;
        /// <summary>
        /// Null after OnClose; OnClose and GetEditContext test it before use.
        /// </summary>
        private AxSequenceFileViewMgr mSeqFileViewMgr;

        public SequenceFileStepSettingsEditManager(MainForm mainForm, SequenceFileDocument seqFileDoc)
            : base(mainForm, seqFileDoc)
        {
            AxSequenceFileViewMgr sfvMgr = seqFileDoc.mSeqFileMgr;
            ApplicationMgr appMgr = sfvMgr.ApplicationMgr as ApplicationMgr;

            mSeqFileViewMgr = sfvMgr;
            // Edit-time wrapper, so copies taken of the selection hold lookup strings rather than
            // step references.
            mSelectedStepsWrapper = new EditTimeSelectedStepsWrapper(sfvMgr.SelectedSteps);
            InitializeStepCollection(mSelectedStepsWrapper);
            mSeqFileViewMgr.SelectionChanged += new System.EventHandler(SeqFileViewMgr_SelectionChanged);
        }

		protected override void ClearCachedData()
		{
			// While selection-changed events are suspended, the wrapper keeps its cached data; the
			// base cache is still cleared.
			if (!SelectionChangedEventsSuspended)
				mSelectedStepsWrapper.ClearCachedData();
		    
			base.ClearCachedData();
		}

        public override void OnClose()
        {
            if (mSeqFileViewMgr != null)
            {
                // Matches the subscription made in the constructor; delegate equality by target
                // and method makes this removal work.
                mSeqFileViewMgr.SelectionChanged -= new System.EventHandler(SeqFileViewMgr_SelectionChanged);
                mSeqFileViewMgr = null; // need to prevent further UI update calls which don't exist
            }

            base.OnClose();
        }

        /// <summary>
        /// Reuses the selection-changed path so the panel re-reads the selected steps after the
        /// file changes.
        /// </summary>
        public void NotifyOfSequenceFileChanged()
        {
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Because of ConditionalAttribute, calls to this method are compiled only when
        /// USE_DELAYED_EVENT_HANDLING is defined.
        /// </summary>
        [Conditional("USE_DELAYED_EVENT_HANDLING")]
        public void RaisePendingSelectionChangedEvent() { }

        private void SeqFileViewMgr_SelectionChanged(object sender, System.EventArgs e)
        {
            OnSelectionChanged(EventArgs.Empty);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
        }

        protected override SequenceContext GetEditContext()
        {
            SequenceContext context = null;

            if (mSeqFileViewMgr != null)
            {
                // Requests a new context on every call; a null result falls through to the base
                // context below.
                context = mSeqFileViewMgr.NewEditContext();
            }

            if (context == null)
            {
                context = base.GetEditContext();
            }

            return context;
        }
    }
}
