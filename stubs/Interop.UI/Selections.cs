// Stand-in for the selection collections (selected steps, selected sequences) of the engine's UI view managers.
using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.UI.Support
{
    // Items picked in a view; Changed is raised after each change, or once at EndUpdate.
    public abstract class SelectionBase<T> : IEnumerable where T : class
    {
        internal readonly List<T> mItems = new List<T>();
        private int mUpdateDepth;
        private bool mPending;

        internal event EventHandler Changed;

        public int Count => mItems.Count;
        public T this[int index] => mItems[index];

        public void BeginUpdate()
        {
            mUpdateDepth++;
        }

        public void EndUpdate()
        {
            if (mUpdateDepth > 0) mUpdateDepth--;
            if (mUpdateDepth == 0 && mPending) Raise();
        }

        public void Clear()
        {
            if (mItems.Count == 0) return;
            mItems.Clear();
            Raise();
        }

        internal void AddItem(T item)
        {
            if (item == null || mItems.Contains(item)) return;
            mItems.Add(item);
            Raise();
        }

        internal void SetItems(IEnumerable<T> items)
        {
            var list = new List<T>(items);
            if (list.Count == mItems.Count && list.TrueForAll(mItems.Contains)) return;
            mItems.Clear();
            mItems.AddRange(list);
            Raise();
        }

        private void Raise()
        {
            if (mUpdateDepth > 0)
            {
                mPending = true;
                return;
            }
            mPending = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator GetEnumerator() => mItems.ToArray().GetEnumerator();
    }

    public class SelectedSteps : SelectionBase<Step>
    {
        // Bits 64, 128 and 256 mark the end rows of the Setup, Main and Cleanup groups as selected.
        public int SelectionFlags { get; set; }

        public void AddStep(Step step) => AddItem(step);
        public int GetStepIndex(int index) => mItems[index].StepIndex;
        public StepGroups GetStepGroup(int index) => mItems[index].StepGroup;
    }

    public class SelectedSequences : SelectionBase<Sequence>
    {
        public void AddSequence(Sequence sequence) => AddItem(sequence);
    }
}
