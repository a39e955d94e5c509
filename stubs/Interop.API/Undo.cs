// Stand-in for the test engine's undo support: undo item creators snapshot the objects an edit touches, undo items
// restore those snapshots, undo stacks hold undo/redo lists and combine items.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public interface IUndoItem
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        void Undo();
        void Redo();
        string UndoDescription { get; }
        string RedoDescription { get; }
        PropertyObjectFile EditedFile { get; }
        PropertyObject[] EditedObjects { get; }
        EditKinds UndoEditKind { get; }
        EditKinds RedoEditKind { get; }
        UndoStack UndoStack { get; set; }
        bool RefreshEnabled { get; set; }
        Locations PreEditLocations { get; }
        Locations PostEditLocations { get; }
        int PreEditChangeCount { get; }
        int PostEditChangeCount { get; }
    }

    public partial class UndoItem : IUndoItem
    {
        internal readonly List<(PropertyObject Live, PropertyObject Before, PropertyObject After)> mEdits = new List<(PropertyObject, PropertyObject, PropertyObject)>();
        internal Dictionary<PropertyObject, PropertyObject> mMap = new Dictionary<PropertyObject, PropertyObject>();
        internal readonly List<IUndoItem> mCombined = new List<IUndoItem>();
        // Objects the edit put into an array (an inserted step): undo takes them out again, redo puts them back.
        internal readonly List<(PropertyObject Added, PropertyObject Array, int Index)> mAdded = new List<(PropertyObject, PropertyObject, int)>();
        internal string mDescription = "";
        internal EditKinds mKind;
        internal PropertyObjectFile mFile;
        bool mUndone;

        public bool CanUndo => !mUndone;
        public bool CanRedo => mUndone;
        public string UndoDescription => mDescription;
        public string RedoDescription => mDescription;
        public PropertyObjectFile EditedFile => mFile;
        public PropertyObject[] EditedObjects => mEdits.Select(e => e.Live).Concat(mCombined.SelectMany(c => c.EditedObjects)).ToArray();
        public EditKinds UndoEditKind => mKind;
        public EditKinds RedoEditKind => mKind;
        public UndoStack UndoStack { get; set; }
        public bool RefreshEnabled { get; set; } = true;
        public Locations PreEditLocations { get; set; }
        public Locations PostEditLocations { get; set; }
        public int PreEditChangeCount { get; set; }
        public int PostEditChangeCount { get; set; }

        // Puts element into array at index, or takes it out with index -1.
        static void SetElement(PropertyObject array, PropertyObject element, int index)
        {
            array.mElements.Remove(element);
            element.mParent = index < 0 ? null : array;
            if (index >= 0) array.mElements.Insert(Math.Min(index, array.mElements.Count), element);
            array.mUpper = new[] { array.mElements.Count - 1 };
        }

        void Restore(PropertyObject live, PropertyObject state)
        {
            var parent = live.mParent;
            var owner = live.mOwnerFile;
            var path = (live as PropertyObjectFile)?.mPath;
            PropertyObject.RestoreInto(live, state, mMap);
            live.mParent = parent;
            live.mOwnerFile = owner;
            if (path != null) ((PropertyObjectFile)live).mPath = path;
        }

        // A combined item leaves the file's change count to the items it combines, which check it (a step settings item
        // redoes only on the count it left).
        public void Undo()
        {
            for (int i = mCombined.Count - 1; i >= 0; i--) mCombined[i].Undo();
            for (int i = mEdits.Count - 1; i >= 0; i--) Restore(mEdits[i].Live, mEdits[i].Before);
            for (int i = mAdded.Count - 1; i >= 0; i--) SetElement(mAdded[i].Array, mAdded[i].Added, -1);
            mUndone = true;
            if (mCombined.Count == 0) mFile?.IncChangeCount();
            PostRefresh();
        }

        public void Redo()
        {
            foreach (var a in mAdded) SetElement(a.Array, a.Added, a.Index);
            foreach (var e in mEdits) Restore(e.Live, e.After);
            foreach (var c in mCombined) c.Redo();
            mUndone = false;
            if (mCombined.Count == 0) mFile?.IncChangeCount();
            PostRefresh();
        }

        // The windows that show the edited file hear of the undone or redone edit, unless the item's refresh is off.
        void PostRefresh()
        {
            if (RefreshEnabled) Engine.Current?.PostUIMessage(null, null, UIMessageCodes.UIMsg_RefreshWindows, 0, "", mFile, true);
        }
    }

    public partial class UndoItems
    {
        internal readonly List<IUndoItem> mItems = new List<IUndoItem>();

        public int Count => mItems.Count;
        public IUndoItem this[int index] => mItems[index];
        public IUndoItem TopItem => mItems.Count > 0 ? mItems[mItems.Count - 1] : null;
        public void Add(IUndoItem item) => mItems.Add(item);
        public void Remove(int index) => mItems.RemoveAt(index);
        public void Clear() => mItems.Clear();
    }

    public partial class UndoStack
    {
        public UndoItems UndoItems { get; } = new UndoItems();
        public UndoItems RedoItems { get; } = new UndoItems();
        internal int MaxNumItems = 100;
        public bool CanUndo => UndoItems.Count > 0;
        public bool CanRedo => RedoItems.Count > 0;

        public void Push(IUndoItem item)
        {
            if (item == null) return;
            item.UndoStack = this;
            UndoItems.Add(item);
            RedoItems.Clear();
            while (UndoItems.Count > MaxNumItems) UndoItems.Remove(0);
        }

        public IUndoItem Undo()
        {
            var item = UndoItems.TopItem;
            if (item == null) return null;
            UndoItems.Remove(UndoItems.Count - 1);
            InUndo = true;
            try { item.Undo(); } finally { InUndo = false; }
            RedoItems.Add(item);
            return item;
        }

        public IUndoItem Redo()
        {
            var item = RedoItems.TopItem;
            if (item == null) return null;
            RedoItems.Remove(RedoItems.Count - 1);
            InRedo = true;
            try { item.Redo(); } finally { InRedo = false; }
            UndoItems.Add(item);
            return item;
        }

        public void Clear()
        {
            UndoItems.Clear();
            RedoItems.Clear();
        }

        public void AggregateTopUndoItems(int numItems, string description, Locations preEditLocations, Locations postEditLocations)
        {
            int n = Math.Min(numItems, UndoItems.Count);
            if (n <= 0) return;
            var combined = new UndoItem { mDescription = description ?? "", UndoStack = this };
            var items = UndoItems.mItems.Skip(UndoItems.Count - n).ToList();
            UndoItems.mItems.RemoveRange(UndoItems.Count - n, n);
            combined.mCombined.AddRange(items);
            combined.mFile = items[0].EditedFile;
            combined.mKind = items.Aggregate((EditKinds)0, (k, i) => k | i.UndoEditKind);
            combined.PreEditChangeCount = items[0].PreEditChangeCount;
            combined.PostEditChangeCount = items[items.Count - 1].PostEditChangeCount;
            combined.PreEditLocations = preEditLocations ?? items[0].PreEditLocations;
            combined.PostEditLocations = postEditLocations ?? items[items.Count - 1].PostEditLocations;
            if (string.IsNullOrEmpty(combined.mDescription)) combined.mDescription = items[items.Count - 1].UndoDescription;
            UndoItems.Add(combined);
        }
    }

    public partial class UndoItemCreator
    {
        readonly EditKinds mKind;
        readonly PropertyObjectFile mFile;
        readonly string mDescription;
        readonly List<(PropertyObject Live, PropertyObject Before)> mEdits = new List<(PropertyObject, PropertyObject)>();
        readonly Dictionary<PropertyObject, PropertyObject> mMap = new Dictionary<PropertyObject, PropertyObject>();
        readonly List<PropertyObject> mAdded = new List<PropertyObject>();
        int mPreChangeCount;
        bool mEnded;

        internal UndoItemCreator(EditKinds kind, PropertyObjectFile file, string description)
        {
            mKind = kind;
            mFile = file;
            mDescription = description ?? "";
            mPreChangeCount = file?.ChangeCount ?? 0;
        }

        public void BeginEdit(PropertyObject obj) => BeginEditEx(obj, "");

        public void BeginEditEx(PropertyObject obj, string lookupString)
        {
            if (obj == null) return;
            var target = string.IsNullOrEmpty(lookupString) ? obj : obj.GetPropertyObject(lookupString, 0);
            target = target.mTarget ?? target;
            if (mEdits.Any(e => e.Live == target)) return;
            if (target.mParent == null && (target is Step || target is Sequence)) mAdded.Add(target);
            mEnded = false;
            mEdits.Add((target, PropertyObject.Snapshot(target, mMap)));
            foreach (PropertyObject o in SelectedStepsObject.InSteps(target)) BeginEditEx(o, "");
        }

        public void EndEdit()
        {
            mEnded = true;
        }

        public bool HaveEditsBeenMade => mAdded.Any(a => a.mParent != null) || mEdits.Any(e => !e.Live.IsEqualTo(e.Before, 0) || e.Live.Comment != e.Before.Comment || e.Live.mFlags != e.Before.mFlags
            || e.Live.HasAttributes != e.Before.HasAttributes || e.Live.HasAttributes && !e.Live.mAttributes.IsEqualTo(e.Before.mAttributes, 0));

        public IUndoItem CreateAndPostUndoItem(int undoStackFlags, ApplicationSites site, object locationDetails = null)
        {
            var item = new UndoItem { mDescription = mDescription, mKind = mKind, mFile = mFile, PreEditChangeCount = mPreChangeCount, PostEditLocations = locationDetails as Locations };
            item.mMap = new Dictionary<PropertyObject, PropertyObject>(mMap);
            foreach (var e in mEdits) item.mEdits.Add((e.Live, e.Before, PropertyObject.Snapshot(e.Live, item.mMap)));
            foreach (var added in mAdded.Where(a => a.mParent != null))
                item.mAdded.Add((added, added.mParent, added.mParent.mElements.IndexOf(added)));
            mFile?.IncChangeCount();
            item.PostEditChangeCount = mFile?.ChangeCount ?? 0;
            Engine.Current?.PostUIMessage(null, null, UIMessageCodes.UIMsg_UndoItemEnqueued, undoStackFlags, mDescription, item, true);
            return item;
        }

        public IUndoItem CreateAndPostUndoItem(int undoStackFlags, int site, object locationDetails) =>
            CreateAndPostUndoItem(undoStackFlags, (ApplicationSites)site, locationDetails);

        public IUndoItem CreateAndPostUndoItem() => CreateAndPostUndoItem(0, ApplicationSites.ApplicationSite_Unknown, null);
    }

    public partial class Engine
    {
        public UndoStack NewUndoStack() => new UndoStack();

        public UndoItemCreator NewUndoItemCreator(EditKinds kind, PropertyObjectFile file, string description) => new UndoItemCreator(kind, file, description);
    }
}
