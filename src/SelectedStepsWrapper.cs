/*
 * Supplies selected-step collections for the step settings panel, plus snapshot copies of them.
 * The runtime and edit-time wrappers extend SelectedStepsWrapper over a view's SelectedSteps and
 * differ only in GetCopy. A runtime copy keeps the Step references themselves. An edit-time copy
 * stores each step's location string relative to its sequence file and looks the steps up again on
 * each enumeration. DifferSelectedStepsWrapper adapts a plain IList and produces the lookup-string
 * kind of copy. Both copy classes return themselves from GetCopy.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using SelectedSteps = NationalInstruments.TestStand.Interop.UI.Support.SelectedSteps;

namespace SeqEdit
{
    /// <summary>
    /// Wraps the selected steps of an execution view.
    /// </summary>
    internal class RuntimeSelectedStepsWrapper : SelectedStepsWrapper, IIndexedSelectedObjects
    {
        public RuntimeSelectedStepsWrapper(SelectedSteps selectedSteps)
            : base(selectedSteps) { }

        /// <summary>
        /// The snapshot holds the Step objects themselves, so it does not depend on the steps still
        /// being found at the same location in a file.
        /// </summary>
        public ISelectedObjects GetCopy()
        {
            return new ObjectSelectedStepsClone(this);
        }

        /// <summary>
        /// Explicit interface indexer that exposes the base indexer's result as object.
        /// </summary>
        object IIndexedSelectedObjects.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }

    /// <summary>
    /// Wraps the selected steps of a sequence file view.
    /// </summary>
    internal class EditTimeSelectedStepsWrapper : SelectedStepsWrapper, IIndexedSelectedObjects
    {
        public EditTimeSelectedStepsWrapper(SelectedSteps selectedSteps)
            : base(selectedSteps) { }

        public ISelectedObjects GetCopy()
        {
            // The snapshot stores location strings, so it resolves steps only while they remain at
            // those locations in their file.
            return new LookupStringsSelectedStepsClone(this);
        }

        object IIndexedSelectedObjects.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }

    internal class DifferSelectedStepsWrapper : IIndexedSelectedObjects
    {
        /// <summary>
        /// The caller's list is kept by reference, not copied, so later changes to that list show
        /// through this wrapper.
        /// </summary>
        private IList mSelectedSteps;

        public DifferSelectedStepsWrapper(IList selectedSteps)
        {
            mSelectedSteps = selectedSteps;
        }

        public object this[int index]
        {
            get { return mSelectedSteps[index]; }
        }

        public ISelectedObjects GetCopy()
        {
            // The copy is taken from the list's contents at call time; each element must be a
            // Step, or the constructor's foreach cast throws InvalidCastException.
            return new LookupStringsSelectedStepsClone(mSelectedSteps);
        }

        public void CopyTo(Array array, int index)
        {
            mSelectedSteps.CopyTo(array, index);
        }

        public int Count
        {
            get { return mSelectedSteps.Count; }
        }

        public bool IsSynchronized
        {
            get { return mSelectedSteps.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return mSelectedSteps.SyncRoot; }
        }

        public IEnumerator GetEnumerator()
        {
            return mSelectedSteps.GetEnumerator();
        }
    }

    /// <summary>
    /// Wraps a selected objects and clones it by using the lookup strings for each object.
    /// Because the lookup strings are used this clone is only valid while the objects
    /// are still in the sequence file.
    /// </summary>
    internal class LookupStringsSelectedStepsClone : ISelectedObjects
    {
        private SequenceFile mSequenceFile;
        private List<string> mLookupStrings;

        /// <summary>
        /// Creates a clone of the specified objects.
        /// </summary>
        public LookupStringsSelectedStepsClone(ICollection selectedObjects)
        {
            mLookupStrings = new List<string>(selectedObjects.Count);
            // The foreach casts every element to Step; any other element type throws
            // InvalidCastException.
            foreach (Step selectedStep in selectedObjects)
            {
                // The file is taken from the first step, and every later location is computed
                // relative to that one file. An empty collection leaves the file null and Count at
                // 0.
                if (mSequenceFile == null)
                {
                    mSequenceFile = selectedStep.Sequence.SequenceFile;
                }

                // GetLocation yields a lookup string from the file object down to the step;
                // Enumerator.Current turns it back into an object.
                mLookupStrings.Add(selectedStep.AsPropertyObject().GetLocation(mSequenceFile.AsPropertyObject()));
            }
        }
        
        public ISelectedObjects GetCopy()
        {
            // Already a snapshot, so callers that copy it share this same instance.
            return this;
        }

        public void CopyTo(Array array, int index)
        {
            // Enumerates through Enumerator, so each step is looked up again at copy time; index
            // advances by one per stored string.
            foreach (Step selectedStep in this)
            {
                array.SetValue(selectedStep, index++);
            }
        }

        public int Count
        {
            get { return mLookupStrings.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // No synchronization is offered; IsSynchronized is false and there is no lock object.
            get { return null; }
        }

        /// <summary>
        /// Resolves the stored lookup strings lazily, one lookup per read of Current.
        /// </summary>
        private class Enumerator : IEnumerator
        {
            public Enumerator(LookupStringsSelectedStepsClone selectedSteps)
            {
                mSelectedSteps = selectedSteps;
                // Resets by taking a fresh List enumerator, so enumeration restarts before the
                // first string.
                Reset();
            }

            #region IEnumerator Members

            public object Current
            {
                get
                {
                    string lookupString = mLookupStringsEnumerator.Current;
                    // Every read of Current repeats the lookup against the file with option flags
                    // 0; reading it twice gives two lookups.
                    return mSelectedSteps.mSequenceFile.AsPropertyObject().GetPropertyObject(lookupString, 0);
                }
            }

            public bool MoveNext()
            {
                return mLookupStringsEnumerator.MoveNext();
            }

            public void Reset()
            {
                mLookupStringsEnumerator = mSelectedSteps.mLookupStrings.GetEnumerator();
            }

            #endregion

            /// <summary>
            /// List&lt;string&gt;.Enumerator is a struct; keeping it in a mutable field lets
            /// MoveNext advance this stored copy.
            /// </summary>
            private List<string>.Enumerator mLookupStringsEnumerator;
            private LookupStringsSelectedStepsClone mSelectedSteps;
        }

        public IEnumerator GetEnumerator()
        {
            // A new enumerator per call keeps separate enumerations independent of one another.
            return new Enumerator(this);
        }
    }

    /// <summary>
    /// Wraps a collection of objects and clones it by sequencing through the objects.
    /// </summary>
    internal class ObjectSelectedStepsClone : ISelectedObjects
    {
        private Sequence mSequence;
        private List<Step> mSelectedSteps = new List<Step>();
     
        /// <summary>
        /// Creates a clone of the specified objects.
        /// </summary>
        public ObjectSelectedStepsClone(ICollection selectedObjects)
        {
            // Step references are kept in enumeration order; CopyTo and GetEnumerator return these
            // same objects.
            foreach (Step selectedStep in selectedObjects)
            {
                if (mSequence == null)
                {
                    mSequence = selectedStep.Sequence;
                }

                mSelectedSteps.Add(selectedStep);
            }
        }

        public ISelectedObjects GetCopy()
        {
            return this;
        }

        public void CopyTo(Array array, int index)
        {
            foreach (Step selectedStep in mSelectedSteps)
            {
                array.SetValue(selectedStep, index++);
            }
        }

        public int Count
        {
            get
            {
                return mSelectedSteps.Count;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public IEnumerator GetEnumerator()
        {
            return mSelectedSteps.GetEnumerator();
        }
    }
}
