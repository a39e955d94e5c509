/*
 * Lets one undo item sit on a second undo stack: the item itself is pushed when it has no stack or
 * already belongs to this one, and otherwise a wrapper is pushed. Every member of the wrapper
 * forwards to the item except UndoStack, so the item's own stack stays as it was.
 */
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    // Stands on a second undo stack for an undo item that already belongs to another one, so that the edit can be
    // undone and redone from either stack while the item keeps its own stack.
    public class ProxyUndoItem : IUndoItem
    {
        private readonly IUndoItem mItem;

        private ProxyUndoItem(IUndoItem item)
        {
            mItem = item;
        }

        public static void AddToStackCreatingProxyIfNecessary(UndoStack undoStack, IUndoItem undoItem)
        {
            if (undoItem.UndoStack == null || undoItem.UndoStack == undoStack)
                undoStack.Push(undoItem);
            else
                undoStack.Push(new ProxyUndoItem(undoItem));
        }

        public bool CanUndo { get { return mItem.CanUndo; } }
        public bool CanRedo { get { return mItem.CanRedo; } }
        public void Undo() { mItem.Undo(); }
        public void Redo() { mItem.Redo(); }
        public string UndoDescription { get { return mItem.UndoDescription; } }
        public string RedoDescription { get { return mItem.RedoDescription; } }
        public PropertyObjectFile EditedFile { get { return mItem.EditedFile; } }
        public PropertyObject[] EditedObjects { get { return mItem.EditedObjects; } }
        public EditKinds UndoEditKind { get { return mItem.UndoEditKind; } }
        public EditKinds RedoEditKind { get { return mItem.RedoEditKind; } }
        /// <summary>
        /// The only member not forwarded: it holds the stack the proxy was pushed to, while the
        /// wrapped item keeps its own.
        /// </summary>
        public UndoStack UndoStack { get; set; }
        /// <summary>
        /// Forwarded both ways, so turning refresh off through the proxy turns it off for the
        /// wrapped item as well.
        /// </summary>
        public bool RefreshEnabled { get { return mItem.RefreshEnabled; } set { mItem.RefreshEnabled = value; } }
        public Locations PreEditLocations { get { return mItem.PreEditLocations; } }
        public Locations PostEditLocations { get { return mItem.PostEditLocations; } }
        public int PreEditChangeCount { get { return mItem.PreEditChangeCount; } }
        public int PostEditChangeCount { get { return mItem.PostEditChangeCount; } }
    }
}
