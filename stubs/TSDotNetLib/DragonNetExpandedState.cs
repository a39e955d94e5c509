// Stand-in for the vendor's saved expansion of a property grid tree: which rows were expanded, by identifier, from a row down.
using System.Collections.Generic;
using Data = global::DragonNet.Data;

namespace NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet
{
    public class ExpandedState
    {
        private readonly List<ExpandedState> mChildren = new List<ExpandedState>();

        public ExpandedState(bool expanded)
        {
            Expanded = expanded;
            Identifier = string.Empty;
        }

        // Records the row's expansion and, below an expanded row, that of every created child that is expanded.
        public ExpandedState(Data data)
            : this(data != null && data.IsExpanded())
        {
            if (data == null)
                return;
            Identifier = data.Identifier ?? string.Empty;
            if (!Expanded)
                return;
            foreach (Data child in data.GetCreatedChildren())
            {
                if (child.IsExpanded())
                    mChildren.Add(new ExpandedState(child));
            }
        }

        private bool Expanded { get; set; }

        private string Identifier { get; set; }

        // Expands the row as recorded and walks the recorded children, found by identifier.
        public void RestoreExpandedState(Data data)
        {
            if (data == null)
                return;
            if (!Expanded)
            {
                data.Collapse();
                return;
            }
            data.Expand();
            foreach (ExpandedState childState in mChildren)
            {
                Data child = FindChild(data, childState);
                if (child != null)
                    childState.RestoreExpandedState(child);
            }
        }

        private static Data FindChild(Data parent, ExpandedState state)
        {
            int count = parent.GetNumChildren();
            for (int i = 0; i < count; i++)
            {
                Data child = parent.GetChild(i);
                if (child != null && child.Identifier == state.Identifier)
                    return child;
            }
            return null;
        }
    }
}
