/*
 * Creates a new sequence from the selected steps of a sequence file document, running the creation
 * on a background worker while a modal progress dialog shows its progress. The static entry point
 * wraps the work in an application-manager edit of the reorder kind, picks the preview or direct
 * path, then ends the edit and refreshes every view manager. Both paths hand their creator object
 * to ProgressTracker, whose result decides whether the changes are kept. A cancelled or failed run
 * makes the direct path call CompleteCreateSequence(false) and the preview path undo its changes.
 * Exceptions thrown on the UI thread are shown in a message box rather than passed up.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit.RefactoringTools
{
    internal static class SubsequenceFromStepsCreator
    {
        /// <summary>
        /// The edit is keyed to the current sequence as its only property object. The same array
        /// and BeginEdit result are passed to EndEdit so the two calls match. isPreview defaults to
        /// false, which selects the path that completes or rolls back directly.
        /// </summary>
        internal static void CreateSequenceFromSelectedSteps(SequenceFileDocument sequenceFileDocument, NationalInstruments.TestStand.Interop.API.Engine engine, AxApplicationMgr applicationmanager, bool isPreview = false)
        {
            PropertyObject[] propertyObjects = { sequenceFileDocument.mSeqFileMgr.Sequence.AsPropertyObject() };
            bool editOperationBegan = applicationmanager.BeginEdit(sequenceFileDocument.mSeqFileMgr.SequenceFile.AsPropertyObjectFile(),
                NationalInstruments.TestStand.Interop.API.EditKinds.kEditKind_Reorder, propertyObjects);
            if (!editOperationBegan)
            {
                if (isPreview)
                {
                    CreateSequenceFromStepsWithPreview(engine, sequenceFileDocument, applicationmanager);
                }
                else
                {
                    CreateSequenceFromStepsWithoutPreview(engine, sequenceFileDocument, applicationmanager);
                }
            }
            applicationmanager.EndEdit(sequenceFileDocument.mSeqFileMgr.SequenceFile.AsPropertyObjectFile(),
                NationalInstruments.TestStand.Interop.API.EditKinds.kEditKind_Reorder,
                propertyObjects, editOperationBegan);
            // Runs whichever branch was taken, so the views show the sequence file as the edit
            // left it.
            applicationmanager.RefreshAllViewMgrs();
        }

        /// <summary>
        /// Builds the sequence in a preview object, then shows it in a preview dialog parented to
        /// the main form. If the progress run returned Cancel, the preview's changes are undone
        /// instead. Any exception, including one from the constructor, is shown in a message box.
        /// Once the object exists, the finally block releases its sequence file on every exit.
        /// </summary>
        private static void CreateSequenceFromStepsWithPreview(NationalInstruments.TestStand.Interop.API.Engine engine, SequenceFileDocument sequenceFileDocument, AxApplicationMgr applicationMgr)
        {
            SubsequenceFromStepsPreview subsequenceFromStepsPreview = null;
            try
            {
                subsequenceFromStepsPreview = new SubsequenceFromStepsPreview(engine, sequenceFileDocument, applicationMgr);
                string callbackCaption = MiscUtil.RStringFormat(engine, "CREATE_SUBSEQUENCE", "CREATING_PREVIEW_PROGRESS_BAR");
                // The preview object is accepted where a SubsequenceFromSteps is expected, so it
                // goes through the same progress tracker as the direct path.
                DialogResult dialogResult = CreateSequenceAndLaunchProgressDialog(subsequenceFromStepsPreview, engine, callbackCaption);
                if (dialogResult != DialogResult.Cancel)
                {
                    using (SubsequenceFromStepsPreviewDialog subsequencePreview = new SubsequenceFromStepsPreviewDialog(subsequenceFromStepsPreview))
                    {
                        subsequencePreview.ShowDialog(MainForm.GetMainForm());
                    }
                }
                else
                {
                    subsequenceFromStepsPreview.UndoChanges();
                }
            }
            catch (Exception ex)
            {
                string caption = MiscUtil.RStringFormat(engine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE");
                MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                if (subsequenceFromStepsPreview != null)
                {
                    subsequenceFromStepsPreview.ReleaseSequenceFile();
                }
            }
        }

        /// <summary>
        /// Without a preview, the outcome of the progress run is final. Cancel, which includes a
        /// worker failure reported by the tracker, passes false to CompleteCreateSequence, and any
        /// other result passes true.
        /// </summary>
        private static void CreateSequenceFromStepsWithoutPreview(NationalInstruments.TestStand.Interop.API.Engine engine, SequenceFileDocument sequenceFileDocument, AxApplicationMgr applicationMgr)
        {
            try
            {
                var subsequenceFromSteps = new SubsequenceFromSteps(engine, sequenceFileDocument, applicationMgr);
                string callbackCaption = MiscUtil.RStringFormat(engine, "CREATE_SUBSEQUENCE", "CREATE_SEQUENCE_PROGRESS");
                DialogResult dialogResult = CreateSequenceAndLaunchProgressDialog(subsequenceFromSteps, engine, callbackCaption);
                if (dialogResult == DialogResult.Cancel)
                {
                    subsequenceFromSteps.CompleteCreateSequence(false);
                }
                else
                {
                    subsequenceFromSteps.CompleteCreateSequence(true);
                }
            }
            catch (Exception ex)
            {
                string caption = MiscUtil.RStringFormat(engine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE");
                MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private static DialogResult CreateSequenceAndLaunchProgressDialog(SubsequenceFromSteps subSequenceFromSteps, NationalInstruments.TestStand.Interop.API.Engine engine, string caption)
        {
            DialogResult result = DialogResult.Cancel;
            // A new tracker is created on each call, because a tracker disposes and drops its
            // worker once a run completes.
            var progressTracker = new ProgressTracker(subSequenceFromSteps, engine);
            result = progressTracker.StartCreateSequence(caption);
            return result;
        }
    }

    /// <summary>
    /// Runs one creation on a BackgroundWorker and mirrors its progress in a ProgressDialog. The
    /// completion handler records any error, tells the dialog the run ended and disposes the
    /// worker, so each instance serves a single run.
    /// </summary>
    internal class ProgressTracker
    {
        #region Private Members

        private System.ComponentModel.BackgroundWorker mBackgroundWorker;
        private SubsequenceFromSteps mSubsequenceFromSteps;
        private ProgressDialog mProgressDialog;
        private NationalInstruments.TestStand.Interop.API.Engine mEngine;
        /// <summary>
        /// Set from RunWorkerCompleted; a non-null value means the creation threw on the worker
        /// thread.
        /// </summary>
        private Exception mWorkerError;
        #endregion Private Members

        #region Constructors
        internal ProgressTracker(SubsequenceFromSteps subsequenceFromSteps, NationalInstruments.TestStand.Interop.API.Engine engine)
        {
            mSubsequenceFromSteps = subsequenceFromSteps;
            mEngine = engine;
            //Initialize the background worker
            InitControls();
        }
        #endregion Constructors

        #region Internal Methods
        internal DialogResult StartCreateSequence(string caption)
        {
            DialogResult result = DialogResult.Cancel;

            //Launch the progress dialog
            using (mProgressDialog = new ProgressDialog(mEngine, caption))
            {
                // The worker starts only after the dialog object exists, because the progress and
                // completion handlers write to mProgressDialog.
                if (!mBackgroundWorker.IsBusy)
                {
                    mBackgroundWorker.RunWorkerAsync();
                }
                // ShowDialog blocks here while pumping messages, which lets the worker's
                // ProgressChanged and RunWorkerCompleted handlers run on the UI thread.
                result = mProgressDialog.ShowDialog();
            }

            if (result == DialogResult.Cancel && mBackgroundWorker.IsBusy)
            {
                //Cancel the operation
                mBackgroundWorker.CancelAsync();
                // Wait until the worker has finished so the caller's rollback does not overlap it.
                while (mBackgroundWorker != null && mBackgroundWorker.IsBusy)
                {
                    // DoEvents pumps messages so that RunWorkerCompleted can run. That handler
                    // sets mBackgroundWorker to null, which is why the loop checks for null before
                    // reading IsBusy.
                    Application.DoEvents();
                }
            }
            // A creation that failed on the worker thread is reported and treated as not kept.
            if (mWorkerError != null)
            {
                string errorCaption = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE");
                MessageBox.Show(mWorkerError.Message, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Forcing Cancel makes both callers discard the result. For example, the direct
                // path passes false to CompleteCreateSequence even if the dialog closed with OK.
                result = DialogResult.Cancel;
            }
            return result;
        }
        #endregion Internal Methods


        #region Event Handlers

        private void InitControls()
        {
            mBackgroundWorker = new System.ComponentModel.BackgroundWorker();

            mBackgroundWorker.WorkerReportsProgress = true;
            mBackgroundWorker.WorkerSupportsCancellation = true;
            mBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(mBackgroundWorker_DoWork);

            mBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(mBackgroundWorker_RunWorkerCompleted);
            mBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(mBackgroundWorker_ProgressChanged);
        }

        /// <summary>
        /// Runs on the worker thread and passes the worker itself to the creator. A cancellation
        /// request seen after the creator returns marks the run as cancelled, which arrives as
        /// e.Cancelled in the completion handler. An exception thrown here is not caught and
        /// reaches that handler as e.Error.
        /// </summary>
        private void mBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            mSubsequenceFromSteps.CreateSequenceFromSelectedSteps(mBackgroundWorker);

            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void mBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The error is recorded before the dialog is told, so StartCreateSequence finds it
            // once the dialog closes or the wait loop ends.
            mWorkerError = e.Error;
            //Inform the UI via progress dialog that the operation has completed.
            mProgressDialog.WorkerCompleted(e.Cancelled);
            if (mBackgroundWorker != null)
            {
                mBackgroundWorker.Dispose();
            }
            // Nulling the field ends the wait loop in StartCreateSequence and stops IsBusy from
            // being read on a disposed worker.
            mBackgroundWorker = null;

        }

        private void mBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // The status text travels in UserState. A state that is not a string gives a null
            // status, while the percentage is still passed on.
            string status = e.UserState as string;
            mProgressDialog.UpdateProgress(e.ProgressPercentage, status);
        }
        #endregion Event Handlers

    }
}
