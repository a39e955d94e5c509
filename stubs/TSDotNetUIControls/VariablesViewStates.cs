// Stand-in for the variables view's saved states (expansion, top-level expansion, selection) and its undo item creator.
using System.Collections.Generic;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public partial class VariablesViewNet
    {
        // Which rows are expanded, by identifier, from a row down.
        public class ExpandedState
        {
            readonly List<ExpandedState> mChildren = new List<ExpandedState>();

            public ExpandedState(bool expanded)
            {
                Expanded = expanded;
                Index = -1;
            }

            public ExpandedState(VariablesViewData data)
            {
                Index = -1;
                if (data == null)
                    return;
                Identifier = data.Identifier;
                Expanded = data.GetParentData() == null || data.IsExpanded();
                if (!Expanded)
                    return;
                foreach (object created in data.GetCreatedChildren())
                {
                    var child = created as VariablesViewData;
                    if (child != null && child.IsExpanded())
                        AddNewChildExpandedState(child);
                }
            }

            public List<ExpandedState> Children
            {
                get { return mChildren; }
            }

            public string Identifier { get; set; }
            public bool Expanded { get; set; }
            public int Index { get; set; }

            protected virtual void AddNewChildExpandedState(VariablesViewData child)
            {
                mChildren.Add(new ExpandedState(child) { Index = child.Index });
            }
        }

        // Whether each child of the root is expanded, in order.
        public class TopLevelExpandedState
        {
            readonly List<bool> mList = new List<bool>();

            public List<bool> ExpandedStateList
            {
                get { return mList; }
            }
        }

        // The selected and focused rows, each as the identifiers from the root down.
        public class SelectionStates
        {
            readonly List<List<string>> mSelected = new List<List<string>>();

            public List<List<string>> SelectedPaths
            {
                get { return mSelected; }
            }

            public List<string> FocusedPath { get; set; }
        }

        // Records an edit of property objects for undo; without undo support it only tells whether edits were made.
        public class VariablesViewUndoItemCreator
        {
            readonly UndoItemCreator mCreator;
            readonly List<KeyValuePair<PropertyObject, PropertyObject>> mSnapshots = new List<KeyValuePair<PropertyObject, PropertyObject>>();
            bool mEdited;

            public VariablesViewUndoItemCreator(EditKinds editKind, PropertyObjectFile file, string description, Engine engine, bool supportUndo)
            {
                if (supportUndo && engine != null && file != null)
                    mCreator = engine.NewUndoItemCreator(editKind, file, description ?? "");
            }

            public void BeginEdit(PropertyObject obj)
            {
                if (obj == null)
                    return;
                mCreator?.BeginEditEx(obj, "");
                mSnapshots.Add(new KeyValuePair<PropertyObject, PropertyObject>(obj, obj.Clone("", 0)));
            }

            public void EndEdit()
            {
                mCreator?.EndEdit();
                foreach (KeyValuePair<PropertyObject, PropertyObject> snapshot in mSnapshots)
                    if (!snapshot.Key.IsEqualTo(snapshot.Value, 0))
                        mEdited = true;
                mSnapshots.Clear();
            }

            public bool HaveEditsBeenMade
            {
                get { return mCreator != null ? mCreator.HaveEditsBeenMade || mEdited : mEdited; }
            }

            public IUndoItem CreateAndPostUndoItem(int options, ApplicationSites applicationSite, object locationDetails)
            {
                return mCreator?.CreateAndPostUndoItem(options, applicationSite, locationDetails);
            }
        }
    }
}
