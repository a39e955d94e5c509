using System;
using System.Collections;

using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    /// <summary>
    /// This class is used to retrieve information about the selected steps.  It is also
    /// used to update the state when the active selection changes.
    /// </summary>
    public class SelectionStateManager
    {
        private IDocumentStepSelectionManager mStepSelectionManager;
        private DocumentBase mActiveDocument;
        /// <summary>
        /// Nesting depth of Suspend/Resume calls; values above zero defer active-document switches.
        /// </summary>
        private int mSelectionChangedEventsSuspendCount;
        /// <summary>
        /// Last document set while suspended; only the most recent one is applied on the final
        /// resume.
        /// </summary>
        private DocumentBase mSuspendedActiveDocument;
        // true when a document (possibly null) was set while suspended
        private bool mSuspendedActiveDocumentPending;
        // returned by SelectedSteps when the selection manager is null
        private StepCollection mEmptyStepCollection;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectionStateManager()
        {
        }

        /// <summary>
        /// Returns an empty StepCollection.
        /// </summary>
        /// <value>Returns an empty StepCollection.</value>
        public StepCollection EmptyStepCollection
        {
            get
            {
                if (mEmptyStepCollection == null) mEmptyStepCollection = new StepCollection(new EmptySelectedObjects(), new EmptyEditManager());
                return mEmptyStepCollection;
            }
        }

        /// <summary>
        /// Gets/Sets the active DocumentBase this Selection State Manager will track.
        /// </summary>
        /// <value>Gets/Sets the active DocumentBase this Selection State Manager will track.</value>
        public DocumentBase ActiveDocument
        {
            get { return mActiveDocument; }
            set
            {
                // While suspended the switch is deferred, so the old document stays active and
                // listeners see no change until resume.
                if (mSelectionChangedEventsSuspendCount > 0)
                {
                    mSuspendedActiveDocument = value;
                    mSuspendedActiveDocumentPending = true;
                }
                else SetActiveDocument(value);
            }
        }

        // Does the work of setting the active document
        private void SetActiveDocument(DocumentBase newActiveDocument)
        {
            mActiveDocument = newActiveDocument;
            IDocumentStepSelectionManager newStepSelectionManager = null;
            if (mActiveDocument != null)
                newStepSelectionManager = mActiveDocument.StepSelectionManager;

            // Listeners are notified only when the selection manager itself changes, not on every
            // document switch; two documents sharing a manager raise nothing.
            if (newStepSelectionManager != mStepSelectionManager)
            {
                // Unhook from the old manager before hooking the new one so events from a previous
                // document no longer reach listeners.
                if (mStepSelectionManager != null)
                {
                    // Remove the wireup
                    mStepSelectionManager.SelectionChanged -= new EventHandler(stepSelectionManager_SelectionChanged);
                    mStepSelectionManager = null;
                }

                // Set and initialize things for the new selection manager
                mStepSelectionManager = newStepSelectionManager;
                if (mStepSelectionManager != null)
                {
                    mStepSelectionManager.SelectionChanged += new EventHandler(stepSelectionManager_SelectionChanged);
                }

                // Notify listeners that the value of SelectedSteps changed
                if (StepSelectionChanged != null)
                    StepSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event raised when the selected steps have changed
        /// </summary>
        public event EventHandler StepSelectionChanged;

        void stepSelectionManager_SelectionChanged(object sender, EventArgs e)
        {
            if (StepSelectionChanged != null)
                StepSelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns a StepCollection of the selected steps for the active document
        /// </summary>
        /// <value>Returns a StepCollection of the selected steps for the active document</value>
        public StepCollection SelectedSteps
        {
            get
            {
                if (mStepSelectionManager == null)
                    return EmptyStepCollection;
                return mStepSelectionManager.SelectedSteps;
            }
        }

        /// <summary>
        /// Suspends StepSelectionChanged events.
        /// </summary>
        public void SuspendSelectionChangedEvents()
        {
            // Forwarded to the current manager; if the document changes while suspended, the new
            // manager is never suspended by this call.
            mSelectionChangedEventsSuspendCount++;
            if (mStepSelectionManager != null)
                mStepSelectionManager.SuspendSelectionChangedEvents();
        }

        /// <summary>
        /// Resumes StepSelectionChanged events.
        /// </summary>
        public void ResumeSelectionChangedEvents()
        {
            // Each Resume must pair with a Suspend; an extra call drives the count negative and
            // the pending document is then never applied.
            mSelectionChangedEventsSuspendCount--;
            DocumentBase suspendedActiveDocument = null;
            bool pending = false;
            if (mSelectionChangedEventsSuspendCount == 0)
            {
                suspendedActiveDocument = mSuspendedActiveDocument;
                mSuspendedActiveDocument = null;
                pending = mSuspendedActiveDocumentPending;
                mSuspendedActiveDocumentPending = false;
            }
            // When a pending document is about to be applied, the old manager resumes without
            // notifying, since SetActiveDocument raises its own notification if the manager
            // changes.
            bool notify = !pending;
            if (mStepSelectionManager != null)
                mStepSelectionManager.ResumeSelectionChangedEvents(notify);
            if (pending)
                SetActiveDocument(suspendedActiveDocument);
        }

    }

    // Used when mStepSelectionManager is null to construct EmptyStepCollection
    internal class EmptySelectedObjects : ArrayList, IIndexedSelectedObjects
    {
        #region ISelectedObjects Members

        public ISelectedObjects GetCopy()
        {
            // Returns itself rather than a copy; the list is always empty so sharing it is
            // harmless.
            return this;
        }

        #endregion
    }
}
