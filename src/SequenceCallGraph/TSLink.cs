/*
 * A call-graph link that is easier to hit with the mouse and highlights itself while selected.
 * Both selection overrides switch Highlight with SkipsUndoManager forced on, then restore the
 * previous flag, so the highlight change is not recorded as an undoable edit.
 */
using System;
using System.Security.Permissions;
using Northwoods.Go;
namespace SeqEdit.SequenceCallGraph
{
    [Serializable]
    public class TSLink : GoLink
    {
        public TSLink() : base()
        {
        }

        public override float PickMargin
        {
            get
            {
                // Hit area in view units on either side of the link.
                return 7.0F;
            }
        }

        public override void AddSelectionHandles(GoSelection sel, GoObject selectedObj)
        {
            base.AddSelectionHandles(sel, selectedObj);
            // Restoring the saved value rather than writing false keeps any setting the caller
            // already had.
            bool oldSkipsUndoManager = SkipsUndoManager;
            SkipsUndoManager = true;
            Highlight = true;
            SkipsUndoManager = oldSkipsUndoManager;
        }

        public override void RemoveSelectionHandles(GoSelection sel)
        {
            bool oldSkipsUndoManager = SkipsUndoManager;
            SkipsUndoManager = true;
            Highlight = false;
            SkipsUndoManager = oldSkipsUndoManager;
            base.RemoveSelectionHandles(sel);
        }
    }
}
