// The editor's control locations: where in the step settings a value lives, so find, undo and redo can bring that control back into view and focus it.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// A control, and inside it the parts (rows, property descriptors ...) that the control
    /// itself knows how to show.
    /// </summary>
    public class LocationSpec
    {
        private readonly Control mControl;
        private readonly List<object> mLocations = new List<object>();

        public LocationSpec(Control control)
        {
            mControl = control;
        }

        public Control Control
        {
            get { return mControl; }
        }

        /// <summary>
        /// The parts appended so far, in order; each is handed to the control's GotoChildControl.
        /// </summary>
        public IList<object> Locations
        {
            get { return mLocations.AsReadOnly(); }
        }

        public void AppendLocation(object location)
        {
            mLocations.Add(location);
        }
    }

    /// <summary>
    /// A LocationSpec seen from a root control. The path from the root down to the control is
    /// recorded when the location is made, so it can be walked again later even when tabs or
    /// tree selections changed in between.
    /// </summary>
    public class ControlLocation
    {
        private struct ChildLocation
        {
            public ISupportsGotoChild Parent;
            public object Location;
        }

        private readonly Control mRootControl;
        private readonly LocationSpec mLocation;
        private readonly List<ChildLocation> mChildLocations = new List<ChildLocation>();
        private bool mHighlightWithFocusRect = true;
        private bool mCanDisplayDialog;

        public ControlLocation(Control rootControl, LocationSpec location)
        {
            mRootControl = rootControl;
            mLocation = location;
            RecordPath();
        }

        public Control RootControl
        {
            get { return mRootControl; }
        }

        public LocationSpec Location
        {
            get { return mLocation; }
        }

        /// <summary>
        /// Whether FocusControl marks the control it focused with a focus rectangle.
        /// </summary>
        public bool HighlightWithFocusRect
        {
            get { return mHighlightWithFocusRect; }
            set { mHighlightWithFocusRect = value; }
        }

        /// <summary>
        /// Whether going to the location may open a dialog; controls that open one for a location
        /// read it from here.
        /// </summary>
        public bool CanDisplayDialog
        {
            get { return mCanDisplayDialog; }
            set { mCanDisplayDialog = value; }
        }

        private void RecordPath()
        {
            Control target = (mLocation == null) ? null : mLocation.Control;
            if (target == null)
            {
                return;
            }

            // The controls between the root and the target, pushed so that the root's direct child
            // is on top; each container takes from the top what it needs to name its child.
            List<Control> path = new List<Control>();
            Control current = target;
            while (current != null && current != mRootControl)
            {
                path.Add(current);
                current = current.Parent;
            }
            bool rootReached = (current != null);

            Stack childControls = new Stack();
            foreach (Control control in path)
            {
                childControls.Push(control);
            }

            ISupportsGotoChild rootContainer = mRootControl as ISupportsGotoChild;
            if (rootReached && rootContainer != null)
            {
                AddChildLocation(rootContainer, childControls);
            }
            while (childControls.Count > 0)
            {
                object control = childControls.Pop();
                ISupportsGotoChild container = control as ISupportsGotoChild;
                if (container != null && control != target)
                {
                    AddChildLocation(container, childControls);
                }
            }
        }

        private void AddChildLocation(ISupportsGotoChild container, Stack childControls)
        {
            ChildLocation childLocation;
            childLocation.Parent = container;
            childLocation.Location = container.GetChildLocation(childControls);
            mChildLocations.Add(childLocation);
        }

        /// <summary>
        /// Shows every container on the way down, then focuses the control and selects the given
        /// text range in it (a length of -1 leaves the selection alone). True when the control
        /// could be focused or is showing.
        /// </summary>
        public bool FocusControl(int selectionStart, int selectionLength, string lookupString)
        {
            Control target = (mLocation == null) ? null : mLocation.Control;
            if (target == null)
            {
                return false;
            }

            Control shown = null;
            foreach (ChildLocation childLocation in mChildLocations)
            {
                shown = (childLocation.Parent.GotoChildControl(childLocation.Location, ref selectionStart, ref selectionLength) as Control) ?? shown;
            }

            // A control that has left the root (a panel rebuilt since, a cell's editor once its edit
            // has ended) is gone too: Mono would give it the keyboard focus outside any window. The
            // control that the containers showed for it (a property panel on the cell's row) stands
            // for it when it takes the focus.
            if (target.IsDisposed || !mRootControl.Contains(target))
            {
                return shown != null && mRootControl.Contains(shown) && shown.Focus();
            }

            Control focusTarget = target;
            ISupportsGotoChild targetContainer = target as ISupportsGotoChild;
            if (targetContainer != null)
            {
                foreach (object location in mLocation.Locations)
                {
                    Component child = targetContainer.GotoChildControl(location, ref selectionStart, ref selectionLength);
                    Control childControl = child as Control;
                    if (childControl != null)
                    {
                        focusTarget = childControl;
                    }
                }
            }

            bool focused = focusTarget.Focus();
            TextBoxBase textBox = focusTarget as TextBoxBase;
            if (textBox != null && selectionLength >= 0)
            {
                int start = System.Math.Min(System.Math.Max(selectionStart, 0), textBox.TextLength);
                int length = System.Math.Min(selectionLength, textBox.TextLength - start);
                textBox.Select(start, length);
            }
            if (mHighlightWithFocusRect)
            {
                DrawFocusRectangle(focusTarget);
            }
            return focused || focusTarget.Visible;
        }

        private static void DrawFocusRectangle(Control control)
        {
            Control parent = control.Parent;
            if (parent == null || !parent.IsHandleCreated || !control.Visible)
            {
                return;
            }
            using (Graphics graphics = parent.CreateGraphics())
            {
                ControlPaint.DrawFocusRectangle(graphics, Rectangle.Inflate(control.Bounds, 2, 2));
            }
        }
    }

    /// <summary>
    /// Maps property lookup strings (with the part of the property: value, name ...) to the
    /// controls of a settings panel that show them.
    /// </summary>
    public class PropertyLocationTable
    {
        /// <summary>
        /// Says whether a registered control applies to the current selection (a control of an
        /// option that is not selected does not).
        /// </summary>
        public delegate bool BoolDelegate(StepCollection selectedSteps);

        private class Entry
        {
            public string LookupString;
            public PropertyObjectElements Element;
            public Control Control;
            public BoolDelegate IsApplicable;
        }

        private readonly List<Entry> mEntries = new List<Entry>();

        public int Count
        {
            get { return mEntries.Count; }
        }

        public void Add(string lookupString, PropertyObjectElements element, Control control, BoolDelegate isApplicable)
        {
            Entry entry = new Entry();
            entry.LookupString = lookupString ?? string.Empty;
            entry.Element = element;
            entry.Control = control;
            entry.IsApplicable = isApplicable;
            mEntries.Add(entry);
        }

        public void Clear()
        {
            mEntries.Clear();
        }

        /// <summary>
        /// The control that shows lookupString, or the closest property above it. An entry for
        /// element 0 stands for every part of its property. Null when none applies.
        /// </summary>
        public Control Find(string lookupString, PropertyObjectElements element, StepCollection selectedSteps)
        {
            Entry best = null;
            foreach (Entry entry in mEntries)
            {
                if ((int)entry.Element != 0 && entry.Element != element)
                {
                    continue;
                }
                if (!Covers(entry.LookupString, lookupString ?? string.Empty))
                {
                    continue;
                }
                if (entry.IsApplicable != null && !entry.IsApplicable(selectedSteps))
                {
                    continue;
                }
                if (best == null || entry.LookupString.Length > best.LookupString.Length)
                {
                    best = entry;
                }
            }
            return (best == null) ? null : best.Control;
        }

        private static bool Covers(string registered, string lookupString)
        {
            if (string.Compare(registered, lookupString, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (registered.Length == 0 || lookupString.Length <= registered.Length
                || !lookupString.StartsWith(registered, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            char next = lookupString[registered.Length];
            return next == '.' || next == '[';
        }
    }
}
