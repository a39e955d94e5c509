// The editor's base wrapper over the steps selected in a sequence or execution view: a collection the step settings read.
using System;
using System.Collections;
using NationalInstruments.TestStand.Interop.API;
using SelectedSteps = NationalInstruments.TestStand.Interop.UI.Support.SelectedSteps;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Reads the selected steps of a view once and keeps them until ClearCachedData, so the step
    /// settings see one consistent selection while they work.
    /// </summary>
    public class SelectedStepsWrapper : ICollection
    {
        private readonly SelectedSteps mSelectedSteps;
        private Step[] mCachedSteps;

        public SelectedStepsWrapper(SelectedSteps selectedSteps)
        {
            mSelectedSteps = selectedSteps;
        }

        /// <summary>
        /// Forgets the steps read so far; the next access reads the selection again.
        /// </summary>
        public void ClearCachedData()
        {
            mCachedSteps = null;
        }

        private Step[] Steps
        {
            get
            {
                if (mCachedSteps == null)
                {
                    int count = (mSelectedSteps == null) ? 0 : mSelectedSteps.Count;
                    Step[] steps = new Step[count];
                    for (int i = 0; i < count; i++)
                    {
                        steps[i] = mSelectedSteps[i];
                    }
                    mCachedSteps = steps;
                }
                return mCachedSteps;
            }
        }

        public Step this[int index]
        {
            get { return Steps[index]; }
        }

        public int Count
        {
            get { return Steps.Length; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public void CopyTo(Array array, int index)
        {
            Steps.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return Steps.GetEnumerator();
        }
    }
}
