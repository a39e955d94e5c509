// Stand-in for the UI library's dockable panes (control panes, group panes, dock areas) and their settings and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinDock
{
    public enum DockedLocation { Floating, DockedLeft, DockedRight, DockedTop, DockedBottom }
    public enum DockedState { Docked, Floating }
    public enum ChildPaneStyle { HorizontalSplit, TabGroup = 2 }
    public enum DockAreaLayoutStyle { SnapAlign = 1, CascadingTabGroups, ResizeDockedContainers, FillContainer, Fill = FillContainer }
    public enum Location { Top, Bottom, BottomInTab = 4 }
    public enum PaneDoubleClickAction { Default, None, AutoHide = 2, TogglePinned = 3 }
    public enum DragWindowStyle { Default }
    public enum PaneButton { Close, Pin }
    public enum PropertyIds { Closed, Pinned, PinnedStateInternal, ActivePane }
    public enum AnimationSpeed { Default }

    // A control that occupies a docking edge of a form (the dock manager keeps panes inside it).
    public interface IDockingArea
    {
    }

    public delegate void PaneEventHandler(object sender, PaneEventArgs e);
    public delegate void PanesEventHandler(object sender, PanesEventArgs e);
    public delegate void ControlPaneEventHandler(object sender, ControlPaneEventArgs e);
    public delegate void CancelablePaneEventHandler(object sender, CancelablePaneEventArgs e);
    public delegate void CancelableControlPaneEventHandler(object sender, CancelableControlPaneEventArgs e);
    public delegate void PaneButtonEventHandler(object sender, PaneButtonEventArgs e);
    public delegate void CancelablePaneButtonEventHandler(object sender, CancelablePaneButtonEventArgs e);
    public delegate void BeforeDockChangeEventHandler(object sender, BeforeDockChangeEventArgs e);
    public delegate void NavigatorSelectionActivatedEventHandler(object sender, NavigatorSelectionActivatedEventArgs e);

    public class PaneEventArgs : EventArgs
    {
        public PaneEventArgs(DockablePaneBase pane) { Pane = pane; }
        public DockablePaneBase Pane { get; }
    }

    public class PanesEventArgs : EventArgs
    {
        public PanesEventArgs() { }
    }

    public class ControlPaneEventArgs : EventArgs
    {
        public ControlPaneEventArgs(DockableControlPane pane) { Pane = pane; }
        public DockableControlPane Pane { get; }
    }

    public class CancelablePaneEventArgs : PaneEventArgs
    {
        /// <summary>
        /// Unlike the Infragistics class, which carries a Cancel flag that a handler can set to
        /// stop the pending action, this stub's cancelable pane arguments have no Cancel property.
        /// BeforeDockChangeEventArgs inherits that lack, so nothing raised with these arguments can
        /// be cancelled.
        /// </summary>
        public CancelablePaneEventArgs(DockablePaneBase pane) : base(pane) { }
    }

    public class CancelableControlPaneEventArgs : ControlPaneEventArgs
    {
        /// <summary>
        /// This stub also has no Cancel property, unlike the Infragistics class, so a handler given
        /// these arguments cannot stop the control pane action.
        /// </summary>
        public CancelableControlPaneEventArgs(DockableControlPane pane) : base(pane) { }
    }

    public class PaneButtonEventArgs : PaneEventArgs
    {
        public PaneButtonEventArgs(DockablePaneBase pane, PaneButton button) : base(pane) { Button = button; }
        public PaneButton Button { get; }
    }

    public class CancelablePaneButtonEventArgs : PaneButtonEventArgs
    {
        public CancelablePaneButtonEventArgs(DockablePaneBase pane, PaneButton button) : base(pane, button) { }
        public bool Cancel { get; set; }
    }

    public class BeforeDockChangeEventArgs : CancelablePaneEventArgs
    {
        public BeforeDockChangeEventArgs(DockablePaneBase pane) : base(pane) { }
    }

    public class NavigatorSelectionActivatedEventArgs : EventArgs
    {
        public NavigatorSelectionActivatedEventArgs(Form mdiChild) { MdiChild = mdiChild; }
        public Form MdiChild { get; }
    }

    public class PaneSettings
    {
        internal PaneSettings() { }
        public DefaultableBoolean AllowClose { get; set; }
        public DefaultableBoolean AllowDockBottom { get; set; }
        public DefaultableBoolean AllowDockLeft { get; set; }
        public DefaultableBoolean AllowDockRight { get; set; }
        public DefaultableBoolean AllowDockTop { get; set; }
        public DefaultableBoolean AllowDragging { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowPin { get; set; }
        public DefaultableBoolean AllowResize { get; set; }
        public DefaultableBoolean AllowDroppingTabs { get; set; }
        public DefaultableBoolean CanDisplayAsMdiChild { get; set; }
        public PaneDoubleClickAction DoubleClickAction { get; set; }
        public Appearance Appearance { get; } = new Appearance();
        public Appearance CaptionAppearance { get; } = new Appearance();
    }

    public class GroupSettings
    {
        internal GroupSettings() { }
        public Location TabLocation { get; set; } = Location.Top;
    }

    public class NavigatorSettings
    {
        internal NavigatorSettings() { }
        public string MdiListCaption { get; set; }
        public string PaneListCaption { get; set; }
    }

    public abstract class DockablePaneBase
    {
        internal UltraDockManager mManager;
        internal DockableGroupPane mParent;
        private string mText;
        private bool mClosed;
        private bool mPinned = true;

        internal DockablePaneBase(string key) { Key = key ?? ""; }

        public string Key { get; set; }
        // Only a change is told: telling it lays the pane's tab group out anew, which would dispose the tab control being clicked
        // when the pane's deactivation on that click sets the text the pane already has.
        public virtual string Text { get { return mText ?? ""; } set { if (mText == value) return; mText = value; mManager?.PaneTextChanged(this); } }
        public string TextTab { get; set; }
        public string ToolTipTab { get; set; }
        public PaneSettings Settings { get; } = new PaneSettings();
        public UltraDockManager Manager { get { return mManager; } }
        public DockableGroupPane Parent { get { return mParent; } }
        public Size FlyoutSize { get; set; } = new Size(250, 250);
        private Size mSize = new Size(200, 200);
        public Size Size { get { return mSize; } set { mSize = value; OnSizeSet(); } }
        internal void SetSizeSilently(Size size) { mSize = size; }
        internal virtual void OnSizeSet() { }

        public DockAreaPane DockAreaPane
        {
            get
            {
                DockablePaneBase p = this;
                while (p != null && !(p is DockAreaPane))
                    p = p.mParent;
                return (DockAreaPane)p;
            }
        }

        public DockedState DockedState
        {
            get { DockAreaPane a = DockAreaPane; return a != null && a.DockedLocation == DockedLocation.Floating ? DockedState.Floating : DockedState.Docked; }
        }

        public bool Closed
        {
            get { return mClosed; }
            set { if (value) Close(); else Show(); }
        }

        public bool Pinned
        {
            get { return mPinned; }
            set { if (value) Pin(); else Unpin(); }
        }

        // Shown unless closed (and all its parents shown).
        public bool IsVisible
        {
            get
            {
                for (DockablePaneBase p = this; p != null; p = p.mParent)
                {
                    if (p.mClosed)
                        return false;
                }
                return mManager != null;
            }
        }

        public bool IsSelectedTab
        {
            get { return mParent != null && mParent.ChildPaneStyle == ChildPaneStyle.TabGroup && mParent.SelectedTab == this; }
            set { if (value && mParent != null) { mParent.SelectedTab = this; mManager?.Relayout(); } }
        }

        public virtual void Close()
        {
            if (mClosed)
                return;
            mClosed = true;
            mManager?.OnPaneClosedChanged(this);
        }

        public virtual void Show()
        {
            for (DockablePaneBase p = this; p != null; p = p.mParent)
            {
                if (p.mClosed)
                {
                    p.mClosed = false;
                    mManager?.OnPaneClosedChanged(p);
                }
            }
        }

        public void Pin() { SetPinned(true); }
        public void Unpin() { SetPinned(false); }

        private void SetPinned(bool pinned)
        {
            if (mPinned == pinned)
                return;
            mPinned = pinned;
            if (this is DockableGroupPane g)
            {
                foreach (DockablePaneBase child in g.Panes)
                    child.mPinned = pinned;
            }
            mManager?.OnPinnedChanged(this);
        }

        public virtual void Activate()
        {
            mManager?.ActivatePane(this);
        }

        internal void SetClosedSilently(bool closed) { mClosed = closed; }
        internal void SetPinnedSilently(bool pinned) { mPinned = pinned; }

        public override string ToString() { return Text; }
    }

    public class DockableControlPane : DockablePaneBase
    {
        private Control mControl;
        internal Label mFrameCaption;

        internal DockableControlPane(string key, string text, Control control) : base(key)
        {
            Text = text;
            Control = control;
        }

        public Control Control
        {
            get { return mControl; }
            set
            {
                if (mControl != null)
                {
                    mControl.Enter -= Control_Enter;
                    mControl.Leave -= Control_Leave;
                    mControl.Disposed -= Control_Disposed;
                }
                mControl = value;
                if (mControl != null)
                {
                    mControl.Enter += Control_Enter;
                    mControl.Leave += Control_Leave;
                    mControl.Disposed += Control_Disposed;
                }
            }
        }

        // A pane whose control is disposed leaves its manager, unless the manager's window is being disposed with it.
        private void Control_Disposed(object sender, EventArgs e)
        {
            Control host = mManager?.HostControl;
            if (mManager != null && !(host != null && (host.Disposing || host.IsDisposed)))
                mManager.RemovePane(this);
        }

        public override string Text { get { string t = base.Text; return t.Length == 0 && mControl != null ? mControl.Text : t; } set { base.Text = value; } }

        public bool IsActive { get { return mManager != null && mManager.ActivePane == this; } }
        public bool IsDynamic { get; set; }
        public Size ActualSize { get { return mControl != null && mControl.Parent != null ? mControl.Size : Size; } }

        // Makes the pane float in a window of its own at the given bounds.
        public void Float(bool activate, Rectangle bounds)
        {
            if (mManager == null)
                return;
            mManager.FloatPane(this, bounds);
            if (activate)
                Activate();
        }

        /// <summary>
        /// This stub ignores the animate argument, so the flyout always appears at once, unlike
        /// Infragistics, where it chooses whether the pane slides out.
        /// </summary>
        public void Flyout(bool animate, bool activate)
        {
            if (mManager == null)
                return;
            mManager.FlyOut(this);
            if (activate)
                mManager.ActivatePane(this, true);
        }
        public bool IsFlyoutPaneDisplayed { get { return mManager != null && mManager.FlyoutPane == this; } }

        // Focus leaving the pane deactivates it (another pane's Enter then activates that one).
        private void Control_Leave(object sender, EventArgs e)
        {
            if (mManager != null && !mManager.mRelayingOut && mManager.ActivePane == this)
                mManager.DeactivatePane(this);
        }

        // Focus that moves while the window is still being made (before its form has a window) activates nothing.
        private void Control_Enter(object sender, EventArgs e)
        {
            Form form = (sender as Control)?.FindForm();
            if (form != null && !form.IsHandleCreated)
                return;
            if (mManager != null && !mManager.mRelayingOut && mManager.ActivePane != this)
                mManager.ActivatePane(this, false);
        }
    }

    public class DockablePanesCollection : IEnumerable<DockablePaneBase>, IEnumerable
    {
        private readonly List<DockablePaneBase> mList = new List<DockablePaneBase>();
        private readonly DockableGroupPane mOwner;
        internal DockablePanesCollection(DockableGroupPane owner) { mOwner = owner; }

        public int Count { get { return mList.Count; } }
        public DockablePaneBase this[int index] { get { return mList[index]; } }
        internal int IndexOf(DockablePaneBase pane) { return mList.IndexOf(pane); }
        internal bool Contains(DockablePaneBase pane) { return mList.Contains(pane); }

        // Moving a pane into a group of a manager shows it there; the group it left is dropped once empty.
        public void Add(DockablePaneBase pane)
        {
            DockableGroupPane old = pane.mParent;
            old?.Panes.mList.Remove(pane);
            pane.mParent = mOwner;
            mList.Add(pane);
            if (mOwner.mManager != null)
            {
                mOwner.mManager.Attach(pane);
                mOwner.mManager.PanesMoved();
            }
        }

        public void Remove(DockablePaneBase pane)
        {
            if (!mList.Remove(pane))
                return;
            pane.mParent = null;
            mOwner.mManager?.PanesMoved();
        }

        public int GetUnpinnedCount() { return mList.Count(p => !p.Pinned); }
        public int GetVisibleCount() { return mList.Count(p => p.IsVisible); }

        internal void Clear() { foreach (DockablePaneBase p in mList) p.mParent = null; mList.Clear(); }

        public IEnumerator<DockablePaneBase> GetEnumerator() { return new List<DockablePaneBase>(mList).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DockableGroupPane : DockablePaneBase
    {
        private DockablePaneBase mSelected;

        internal DockableGroupPane(string key) : base(key) { Panes = new DockablePanesCollection(this); }

        public DockablePanesCollection Panes { get; }
        public PaneSettings DefaultPaneSettings { get; } = new PaneSettings();
        public ChildPaneStyle ChildPaneStyle { get; set; }
        public GroupSettings GroupSettings { get; } = new GroupSettings();

        internal DockablePaneBase SelectedTab
        {
            get { return mSelected != null && Panes.Contains(mSelected) ? mSelected : null; }
            set { mSelected = value; }
        }

        internal int SelectedTabIndex { get { return SelectedTab == null ? -1 : Panes.IndexOf(SelectedTab); } }
    }

    // A top-level group docked along one side of the host (or floating in its own window).
    public class DockAreaPane : DockableGroupPane
    {
        internal Control mHost;
        internal Splitter mSplitter;
        internal Form mFloatForm;

        internal DockAreaPane(DockedLocation location, string key) : base(key) { mLocation = location; }

        private DockedLocation mLocation;
        internal DockedLocation DockedLocation { get { return mLocation; } }
        internal void SetLocation(DockedLocation location) { mLocation = location; }

        // The area's panel (or window) takes the new size along its docked side.
        internal override void OnSizeSet()
        {
            if (mFloatForm != null && !mFloatForm.IsDisposed)
                mFloatForm.ClientSize = Size;
            else if (mHost != null && !mHost.IsDisposed)
            {
                if (mHost.Dock == DockStyle.Left || mHost.Dock == DockStyle.Right)
                    mHost.Width = Size.Width;
                else
                    mHost.Height = Size.Height;
            }
        }
        public Point FloatingLocation { get; set; } = new Point(100, 100);

        // The element that shows this area: its panel, or its window when floating.
        public UIElement Element
        {
            get
            {
                Control c = (Control)mFloatForm ?? mHost;
                return new UIElement(c != null ? c.Bounds : Rectangle.Empty) { Control = c };
            }
        }
    }

    public class DockableControlPanesCollection : IEnumerable<DockableControlPane>, IEnumerable
    {
        internal readonly List<DockableControlPane> mList = new List<DockableControlPane>();
        private readonly UltraDockManager mManager;
        internal DockableControlPanesCollection(UltraDockManager manager) { mManager = manager; }

        public int Count { get { return mList.Count; } }
        public DockableControlPane this[int index] { get { return mList[index]; } }
        public int IndexOf(DockableControlPane pane) { return mList.IndexOf(pane); }

        // Removes the pane from the manager and from the group that holds it.
        public void Remove(DockableControlPane pane) { mManager.RemovePane(pane); }

        public void Clear()
        {
            foreach (DockableControlPane p in mList.ToArray())
                mManager.RemovePane(p);
        }

        public DockableControlPaneEnumerator GetEnumerator() { return new DockableControlPaneEnumerator(mList); }
        IEnumerator<DockableControlPane> IEnumerable<DockableControlPane>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DockableControlPaneEnumerator : IEnumerator<DockableControlPane>
    {
        private readonly List<DockableControlPane> mList;
        private int mIndex = -1;
        internal DockableControlPaneEnumerator(List<DockableControlPane> list) { mList = new List<DockableControlPane>(list); }

        public DockableControlPane Current { get { return mList[mIndex]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++mIndex < mList.Count; }
        void IEnumerator.Reset() { mIndex = -1; }
        public void Dispose() { }
    }

    public class DockAreasCollection : IEnumerable<DockAreaPane>, IEnumerable
    {
        internal readonly List<DockAreaPane> mList = new List<DockAreaPane>();
        internal DockAreasCollection() { }

        public int Count { get { return mList.Count; } }
        public DockAreaPane this[int index] { get { return mList[index]; } }
        public IEnumerator<DockAreaPane> GetEnumerator() { return new List<DockAreaPane>(mList).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
