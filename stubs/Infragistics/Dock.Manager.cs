// Stand-in for the UI library's dock manager: panes are laid out as docked panels with splitters, tab controls and captions, floating windows, and an unpinned tab strip with a flyout, on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// Arranges a host's controls as dockable panes on Windows Forms. DockControls and FloatPane
    /// add dock areas, and Attach registers each control pane in those areas with the manager.
    /// Every change of state ends in Relayout, which rebuilds the areas' panels, splitters, tab
    /// controls and float forms; while layout is suspended it only marks the layout pending, and
    /// ResumeLayout or EndInit then lays it out. Unpinned panes show as buttons in UnpinnedTabArea
    /// strips and fly out in the AutoHideControl. SaveAsBinary and LoadFromBinary use a layout
    /// format of this stub's own, so LoadFromBinary reads only streams this stub wrote.
    /// </summary>
    public class UltraDockManager : Component, ISupportInitialize
    {
        private Control mHost;
        private int mSuspend;
        private bool mPending;
        private DockableControlPane mActive;
        private DockableControlPane mFlyout;
        internal readonly List<UnpinnedTabArea> mUnpinnedAreas = new List<UnpinnedTabArea>();
        internal AutoHideControl mAutoHide;

        public UltraDockManager(IContainer container)
        {
            ControlPanes = new DockableControlPanesCollection(this);
            DockAreas = new DockAreasCollection();
            container?.Add(this);
        }

        public DockableControlPanesCollection ControlPanes { get; }
        public DockAreasCollection DockAreas { get; }
        public PaneSettings DefaultPaneSettings { get; } = new PaneSettings();
        public NavigatorSettings NavigatorSettings { get; } = new NavigatorSettings();
        public int SplitterBarWidth { get; set; } = 4;
        /// <summary>
        /// DragWindowColor and DragWindowStyle are only stored here. This stub has no dragging of
        /// panes to dock or float them, unlike the library, where a drag shows a drag window in
        /// this style and color.
        /// </summary>
        public Color DragWindowColor { get; set; }
        public DragWindowStyle DragWindowStyle { get; set; }
        public DockAreaLayoutStyle LayoutStyle { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        /// <summary>
        /// ShowMenuButton and ShowDisabledButtons are only stored here. Pane captions in this stub
        /// get only pin and close buttons, whatever these say.
        /// </summary>
        public DefaultableBoolean ShowMenuButton { get; set; }
        public bool ShowDisabledButtons { get; set; }
        /// <summary>
        /// AutoHideDelay is only stored here. A flown-out pane stays out until FlyIn or another
        /// flyout replaces it, whereas the library flies it back in after this delay once the mouse
        /// has left it.
        /// </summary>
        public int AutoHideDelay { get; set; }
        /// <summary>
        /// AnimationSpeed is only stored here. Flyouts open and close at once, without the
        /// library's sliding animation.
        /// </summary>
        public AnimationSpeed AnimationSpeed { get; set; }
        public ImageList ImageList { get; set; }
        public DockableControlPane ActivePane { get { return mActive; } }
        public DockableControlPane FlyoutPane { get { return mFlyout; } }

        public Control HostControl
        {
            get { return mHost; }
            set
            {
                if (mHost is Form oldForm)
                    oldForm.KeyDown -= Host_KeyDown;
                mHost = value;
                if (mHost is Form form)
                {
                    form.KeyPreview = true;
                    form.KeyDown += Host_KeyDown;
                }
                Relayout();
            }
        }

        public event BeforeDockChangeEventHandler BeforeDockChange;
        public event PaneEventHandler AfterDockChange;
        public event CancelablePaneEventHandler BeforeToggleDockState;
        public event PaneEventHandler AfterToggleDockState;
        public event CancelablePaneButtonEventHandler BeforePaneButtonClick;
        public event PaneButtonEventHandler AfterPaneButtonClick;
        public event ControlPaneEventHandler PaneActivate;
        public event ControlPaneEventHandler PaneDeactivate;
        public event CancelableControlPaneEventHandler BeforeShowFlyout;
        public event ControlPaneEventHandler AfterHideFlyout;
        public event PanesEventHandler AfterSplitterDrag;
        public event NavigatorSelectionActivatedEventHandler NavigatorSelectionActivated;
        public event Infragistics.Win.PropertyChangedEventHandler PropertyChanged;

        public void BeginInit() { mSuspend++; }
        public void EndInit() { ResumeLayout(); }
        public void SuspendLayout() { mSuspend++; }
        public void ResumeLayout()
        {
            if (mSuspend > 0)
                mSuspend--;
            if (mSuspend == 0 && mPending)
                Relayout();
        }

        // Docks the controls as panes of a new dock area on the given side.
        public DockAreaPane DockControls(Control[] controls, DockedLocation location, ChildPaneStyle style)
        {
            DockAreaPane area = new DockAreaPane(location, "Area" + (DockAreas.Count + 1));
            area.ChildPaneStyle = style;
            foreach (Control c in controls)
                area.Panes.Add(new DockableControlPane(c.Name, c.Text, c));
            if (controls.Length > 0)
            {
                Size s = controls[0].Size;
                area.Size = new Size(Math.Max(s.Width, 50), Math.Max(s.Height, 50));
            }
            AddArea(area);
            return area;
        }

        public DockAreaPane DockControls(Control[] controls, DockedLocation location)
        {
            return DockControls(controls, location, ChildPaneStyle.HorizontalSplit);
        }

        internal void AddArea(DockAreaPane area)
        {
            DockAreas.mList.Add(area);
            Attach(area);
            Relayout();
        }

        internal void Attach(DockablePaneBase pane)
        {
            pane.mManager = this;
            if (pane is DockableControlPane cp && !ControlPanes.mList.Contains(cp))
                ControlPanes.mList.Add(cp);
            if (pane is DockableGroupPane g)
            {
                foreach (DockablePaneBase child in g.Panes)
                    Attach(child);
            }
        }

        internal void RemovePane(DockableControlPane pane)
        {
            if (mFlyout == pane)
                FlyIn();
            ControlPanes.mList.Remove(pane);
            if (pane.Control != null && pane.Control.Parent != null && pane.Control.Parent != mHost)
                pane.Control.Parent.Controls.Remove(pane.Control);
            pane.Parent?.Panes.Remove(pane);
            pane.mManager = null;
            PanesMoved();
            // An active pane is deactivated once it has left: a relayout that the handlers start no longer reaches its
            // control, which may be disposed.
            if (mActive == pane)
                SetActive(null, pane);
        }

        internal void PanesMoved()
        {
            foreach (DockAreaPane a in DockAreas.mList.ToList())
            {
                if (a.Panes.Count == 0)
                    RemoveArea(a);
            }
            Relayout();
        }

        private void RemoveArea(DockAreaPane area)
        {
            DockAreas.mList.Remove(area);
            DetachControls(area.mHost);
            DetachControls(area.mFloatForm);
            area.mHost?.Dispose();
            area.mSplitter?.Dispose();
            area.mFloatForm?.Dispose();
            area.mHost = null;
            area.mSplitter = null;
            area.mFloatForm = null;
        }

        public DockableControlPane PaneFromControl(Control control) { return ControlPanes.mList.Find(p => p.Control == control); }

        // Ctrl+Tab in an MDI host moves to the next child (Ctrl+Shift+Tab to the previous one), as the navigator picks it.
        private void Host_KeyDown(object sender, KeyEventArgs e)
        {
            Form host = (Form)sender;
            if (e.Handled || !e.Control || e.KeyCode != Keys.Tab || !host.IsMdiContainer)
                return;
            List<Form> children = host.MdiChildren.Where(c => c.Visible).ToList();
            if (children.Count == 0)
                return;
            int index = children.IndexOf(host.ActiveMdiChild);
            int next = ((index < 0 ? 0 : index + (e.Shift ? -1 : 1)) + children.Count) % children.Count;
            children[next].Activate();
            e.Handled = true;
            NavigatorSelectionActivated?.Invoke(this, new NavigatorSelectionActivatedEventArgs(children[next]));
        }

        public DockablePaneBase PaneFromKey(string key)
        {
            foreach (DockAreaPane a in DockAreas)
            {
                DockablePaneBase p = FindByKey(a, key);
                if (p != null)
                    return p;
            }
            return null;
        }

        private static DockablePaneBase FindByKey(DockablePaneBase pane, string key)
        {
            if (pane.Key == key)
                return pane;
            if (pane is DockableGroupPane g)
            {
                foreach (DockablePaneBase child in g.Panes)
                {
                    DockablePaneBase p = FindByKey(child, key);
                    if (p != null)
                        return p;
                }
            }
            return null;
        }

        public void ShowAll()
        {
            SuspendLayout();
            foreach (DockableControlPane p in ControlPanes.mList.ToList())
                p.Show();
            ResumeLayout();
        }

        public void HideAll()
        {
            SuspendLayout();
            foreach (DockableControlPane p in ControlPanes.mList.ToList())
                p.Close();
            ResumeLayout();
        }

        // Without animation here, both forms close the flyout at once.
        public void FlyIn(bool animate)
        {
            FlyIn();
        }

        public void FlyIn()
        {
            if (mFlyout == null)
                return;
            DockableControlPane pane = mFlyout;
            mFlyout = null;
            if (mAutoHide != null)
            {
                DetachControls(mAutoHide);
                foreach (Control old in mAutoHide.Controls.Cast<Control>().ToList())
                    old.Dispose();
                mAutoHide.Visible = false;
            }
            UpdateControlVisibility(pane);
            AfterHideFlyout?.Invoke(this, new ControlPaneEventArgs(pane));
        }

        // Shows an unpinned pane over the host along its side.
        internal void FlyOut(DockableControlPane pane)
        {
            if (pane == null || pane.Pinned || pane.Control == null || mHost == null)
                return;
            if (mFlyout == pane)
                return;
            // Cancel on these arguments is never read, so a handler can't stop the flyout here as
            // it can in the library.
            BeforeShowFlyout?.Invoke(this, new CancelableControlPaneEventArgs(pane));
            FlyIn();
            if (mAutoHide == null)
            {
                mAutoHide = new AutoHideControl();
                mAutoHide.Owner = this;
            }
            if (mAutoHide.Parent != mHost)
                mHost.Controls.Add(mAutoHide);
            mFlyout = pane;
            DockedLocation side = pane.DockAreaPane?.DockedLocation ?? DockedLocation.DockedLeft;
            Rectangle r = mHost.ClientRectangle;
            Size fs = pane.FlyoutSize;
            switch (side)
            {
                case DockedLocation.DockedRight: r = new Rectangle(r.Right - fs.Width, r.Top, fs.Width, r.Height); break;
                case DockedLocation.DockedTop: r = new Rectangle(r.Left, r.Top, r.Width, fs.Height); break;
                case DockedLocation.DockedBottom: r = new Rectangle(r.Left, r.Bottom - fs.Height, r.Width, fs.Height); break;
                default: r = new Rectangle(r.Left, r.Top, fs.Width, r.Height); break;
            }
            mAutoHide.Bounds = r;
            Control flyFrame = CreateFrame(pane);
            flyFrame.Dock = DockStyle.Fill;
            mAutoHide.Controls.Add(flyFrame);
            UpdateControlVisibility(pane);
            mAutoHide.Visible = true;
            mAutoHide.BringToFront();
        }

        internal void PaneTextChanged(DockablePaneBase pane)
        {
            if (pane is DockableControlPane cp && cp.mFrameCaption != null && !cp.mFrameCaption.IsDisposed)
                cp.mFrameCaption.Text = cp.Text;
            if (pane.Parent != null && pane.Parent.ChildPaneStyle == ChildPaneStyle.TabGroup)
                Relayout();
        }

        internal void OnPaneClosedChanged(DockablePaneBase pane)
        {
            if (pane.Closed && mFlyout != null && (mFlyout == pane || IsAncestor(pane, mFlyout)))
                FlyIn();
            Relayout();
            RaisePropertyChanged(pane, PropertyIds.Closed, null);
            if (pane.Closed && mActive != null && (mActive == pane || IsAncestor(pane, mActive)))
                SetActive(null, mActive);
        }

        private static bool IsAncestor(DockablePaneBase ancestor, DockablePaneBase pane)
        {
            for (DockablePaneBase p = pane.Parent; p != null; p = p.Parent)
            {
                if (p == ancestor)
                    return true;
            }
            return false;
        }

        internal void OnPinnedChanged(DockablePaneBase pane)
        {
            // Cancel on these arguments is never read, so a handler can't keep the pane's pinned
            // state here as it can in the library.
            BeforeToggleDockState?.Invoke(this, new CancelablePaneEventArgs(pane));
            if (pane.Pinned && mFlyout != null && (mFlyout == pane || IsAncestor(pane, mFlyout)))
                FlyIn();
            Relayout();
            RaisePropertyChanged(pane, PropertyIds.Pinned, new PropChangeInfo(pane, PropertyIds.PinnedStateInternal, null));
            AfterToggleDockState?.Invoke(this, new PaneEventArgs(pane));
        }

        private void RaisePropertyChanged(object source, PropertyIds id, PropChangeInfo trigger)
        {
            PropertyChanged?.Invoke(this, new Infragistics.Win.PropertyChangedEventArgs(new PropChangeInfo(source, id, trigger)));
        }

        internal void ActivatePane(DockablePaneBase pane) { ActivatePane(pane, true); }

        internal void ActivatePane(DockablePaneBase pane, bool focus)
        {
            DockableControlPane cp = pane as DockableControlPane;
            if (cp == null && pane is DockableGroupPane g)
                cp = (g.SelectedTab ?? g.Panes.FirstOrDefault(p => p.IsVisible)) as DockableControlPane;
            if (cp == null)
                return;
            if (focus)
            {
                if (cp.Closed || (cp.Parent != null && !cp.Parent.IsVisible))
                    cp.Show();
                bool changed = false;
                for (DockablePaneBase p = cp; p.Parent != null; p = p.Parent)
                {
                    if (p.Parent.ChildPaneStyle == ChildPaneStyle.TabGroup && p.Parent.SelectedTab != p)
                    {
                        p.Parent.SelectedTab = p;
                        changed = true;
                    }
                }
                if (changed)
                    Relayout();
                if (!cp.Pinned)
                    FlyOut(cp);
            }
            if (mActive != cp)
                SetActive(cp, mActive);
            if (focus && cp.Control != null && cp.Control.CanFocus && !cp.Control.ContainsFocus)
                cp.Control.Focus();
        }

        internal void DeactivatePane(DockableControlPane pane)
        {
            if (mActive == pane)
                SetActive(null, pane);
        }

        private void SetActive(DockableControlPane pane, DockableControlPane old)
        {
            mActive = pane;
            if (old != null)
                PaneDeactivate?.Invoke(this, new ControlPaneEventArgs(old));
            if (pane != null)
                PaneActivate?.Invoke(this, new ControlPaneEventArgs(pane));
            // The host's window not being made yet, the change is not told: nothing is shown to act on.
            Form hostForm = HostControl as Form ?? HostControl?.FindForm();
            if (hostForm == null || hostForm.IsHandleCreated)
                RaisePropertyChanged(pane ?? (object)old, PropertyIds.ActivePane, null);
        }

        internal void ClickPaneButton(DockableControlPane pane, PaneButton button)
        {
            CancelablePaneButtonEventArgs e = new CancelablePaneButtonEventArgs(pane, button);
            BeforePaneButtonClick?.Invoke(this, e);
            if (e.Cancel)
                return;
            if (button == PaneButton.Close)
                pane.Close();
            else if (button == PaneButton.Pin)
                pane.Pinned = !pane.Pinned;
            AfterPaneButtonClick?.Invoke(this, new PaneButtonEventArgs(pane, button));
        }

        internal void FloatPane(DockableControlPane pane, Rectangle bounds)
        {
            BeforeDockChange?.Invoke(this, new BeforeDockChangeEventArgs(pane));
            DockAreaPane oldArea = pane.DockAreaPane;
            pane.Parent?.Panes.Remove(pane);
            DockAreaPane area = new DockAreaPane(DockedLocation.Floating, "Float" + (DockAreas.Count + 1));
            area.FloatingLocation = bounds.Location;
            area.Size = bounds.Size;
            area.Panes.Add(pane);
            DockAreas.mList.Add(area);
            Attach(area);
            if (oldArea != null && oldArea.Panes.Count == 0)
                RemoveArea(oldArea);
            Relayout();
            AfterDockChange?.Invoke(this, new PaneEventArgs(pane));
        }

        // A pane setting resolved from the pane, its groups and the manager's defaults.
        internal bool Allowed(DockablePaneBase pane, Func<PaneSettings, DefaultableBoolean> setting)
        {
            DefaultableBoolean v = setting(pane.Settings);
            for (DockableGroupPane g = pane.Parent; v == DefaultableBoolean.Default && g != null; g = g.Parent)
                v = setting(g.DefaultPaneSettings);
            if (v == DefaultableBoolean.Default)
                v = setting(DefaultPaneSettings);
            return v != DefaultableBoolean.False;
        }

        // ---- layout on Windows Forms ----

        // Focus that moves while the panes' controls are re-parented by a relayout changes no active pane.
        internal bool mRelayingOut;

        internal void Relayout()
        {
            if (mSuspend > 0 || mHost == null)
            {
                mPending = true;
                return;
            }
            mPending = false;
            mHost.SuspendLayout();
            // The panes' controls are laid out once the containers have their sizes: squeezed into a new container's
            // default size first, their anchored children would keep the squeezed bounds as anchor distances (Mono).
            List<Control> controls = ControlPanes.mList.Select(cp => cp.Control).Where(c => c != null).ToList();
            foreach (Control c in controls)
                c.SuspendLayout();
            mRelayingOut = true;
            try
            {
                foreach (DockAreaPane area in DockAreas.mList)
                    LayoutArea(area);
                // Filling the container: the last docked area takes the room the others leave.
                if (LayoutStyle == DockAreaLayoutStyle.FillContainer)
                {
                    DockAreaPane last = DockAreas.mList.LastOrDefault(a => a.mHost != null && a.mHost.Visible);
                    if (last != null)
                    {
                        last.mHost.Dock = DockStyle.Fill;
                        last.mSplitter.Visible = false;
                        last.mHost.BringToFront();
                    }
                }
                foreach (Control c in mHost.Controls.Cast<Control>().ToList())
                {
                    if (c.Dock == DockStyle.Fill)
                        c.BringToFront();
                }
                foreach (UnpinnedTabArea u in mUnpinnedAreas)
                    u.RefreshTabs();
                foreach (DockableControlPane cp in ControlPanes.mList)
                    UpdateControlVisibility(cp);
                if (mAutoHide != null && mAutoHide.Visible)
                    mAutoHide.BringToFront();
            }
            finally
            {
                mRelayingOut = false;
                mHost.ResumeLayout(true);
                foreach (Control c in controls)
                    c.ResumeLayout(true);
            }
        }

        // A pane's control is visible while its pane is displayed (laid out, or flown out).
        private void UpdateControlVisibility(DockableControlPane pane)
        {
            if (pane.Control == null)
                return;
            DockAreaPane area = pane.DockAreaPane;
            bool displayed = pane.IsVisible && area != null && (pane.Pinned || mFlyout == pane);
            if (pane.Control.Visible != displayed)
                pane.Control.Visible = displayed;
        }

        // Takes the panes' controls out of the layout containers (frames, tab pages, tables, tab controls) before those are disposed.
        private static void DetachControls(Control container)
        {
            if (container == null)
                return;
            foreach (Control c in container.Controls.Cast<Control>().ToList())
            {
                if (c.Tag is DockableControlPane pane)
                {
                    if (pane.Control != null && pane.Control.Parent == c)
                        c.Controls.Remove(pane.Control);
                }
                else if (c is TableLayoutPanel || c is TabControl || c is TabPage)
                    DetachControls(c);
            }
        }

        private void LayoutArea(DockAreaPane area)
        {
            Control target;
            if (area.DockedLocation == DockedLocation.Floating)
            {
                if (area.mFloatForm == null || area.mFloatForm.IsDisposed)
                {
                    Form f = new Form();
                    f.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    f.ShowInTaskbar = false;
                    f.StartPosition = FormStartPosition.Manual;
                    f.Location = area.FloatingLocation;
                    f.ClientSize = area.Size;
                    f.Owner = mHost.FindForm();
                    f.FormClosing += (s, e) =>
                    {
                        if (e.CloseReason == CloseReason.UserClosing)
                        {
                            e.Cancel = true;
                            area.Close();
                        }
                    };
                    f.Move += delegate { area.FloatingLocation = f.Location; };
                    f.Resize += delegate { area.SetSizeSilently(f.ClientSize); };
                    area.mFloatForm = f;
                }
                target = area.mFloatForm;
            }
            else
            {
                if (area.mHost == null || area.mHost.IsDisposed)
                {
                    area.mHost = new Panel { Name = "DockArea_" + area.Key };
                    area.mSplitter = new Splitter();
                    DockStyle dock = DockOf(area.DockedLocation);
                    area.mHost.Dock = dock;
                    area.mSplitter.Dock = dock;
                    if (dock == DockStyle.Left || dock == DockStyle.Right)
                        area.mHost.Width = area.Size.Width;
                    else
                        area.mHost.Height = area.Size.Height;
                    area.mHost.Resize += delegate { if (area.mHost.Width > 0 && area.mHost.Height > 0) area.SetSizeSilently(area.mHost.Size); };
                    area.mSplitter.SplitterMoved += delegate { AfterSplitterDrag?.Invoke(this, new PanesEventArgs()); };
                    mHost.Controls.Add(area.mHost);
                    mHost.Controls.Add(area.mSplitter);
                }
                area.mHost.Dock = area.mSplitter.Dock = DockOf(area.DockedLocation);
                area.mSplitter.Width = area.mSplitter.Height = Math.Max(2, Math.Min(SplitterBarWidth, 8));
                target = area.mHost;
            }
            // The panes' controls leave the old containers before the new content takes them, so none is disposed with those.
            DetachControls(target);
            Control content = BuildContent(area);
            foreach (Control old in target.Controls.Cast<Control>().ToList())
            {
                target.Controls.Remove(old);
                old.Dispose();
            }
            bool visible = content != null && !area.Closed;
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                target.Controls.Add(content);
            }
            if (target is Form form)
            {
                Form owner = mHost.FindForm();
                if (visible && owner != null && owner.Visible)
                {
                    if (!form.Visible)
                        form.Show(owner);
                }
                else if (form.Visible)
                    form.Hide();
            }
            else
            {
                area.mHost.Visible = visible;
                area.mSplitter.Visible = visible;
            }
        }

        private static DockStyle DockOf(DockedLocation location)
        {
            switch (location)
            {
                case DockedLocation.DockedRight: return DockStyle.Right;
                case DockedLocation.DockedTop: return DockStyle.Top;
                case DockedLocation.DockedBottom: return DockStyle.Bottom;
                default: return DockStyle.Left;
            }
        }

        // Panes shown in the docked layout: not closed, and pinned (unpinned ones sit in the unpinned tab strip).
        private static bool Shown(DockablePaneBase pane)
        {
            if (pane.Closed || !pane.Pinned)
                return false;
            if (pane is DockableControlPane cp)
                return cp.Control != null;
            return ((DockableGroupPane)pane).Panes.Any(Shown);
        }

        private Control BuildContent(DockableGroupPane group)
        {
            List<DockablePaneBase> shown = group.Panes.Where(Shown).ToList();
            if (shown.Count == 0)
                return null;
            if (shown.Count == 1)
                return BuildPane(shown[0]);
            if (group.ChildPaneStyle == ChildPaneStyle.TabGroup)
            {
                TabControl tabs = new TabControl();
                if (group.GroupSettings.TabLocation == Location.Bottom || group.GroupSettings.TabLocation == Location.BottomInTab)
                    tabs.Alignment = TabAlignment.Bottom;
                foreach (DockablePaneBase p in shown)
                {
                    TabPage page = new TabPage(string.IsNullOrEmpty(p.TextTab) ? p.Text : p.TextTab);
                    page.ToolTipText = p.ToolTipTab ?? "";
                    page.Tag = p;
                    Control inner = p is DockableControlPane cp ? cp.Control : BuildContent((DockableGroupPane)p);
                    inner.Dock = DockStyle.Fill;
                    page.Controls.Add(inner);
                    tabs.TabPages.Add(page);
                }
                if (group.SelectedTab == null || !shown.Contains(group.SelectedTab))
                    group.SelectedTab = shown[0];
                tabs.SelectedIndex = shown.IndexOf(group.SelectedTab);
                tabs.SelectedIndexChanged += delegate
                {
                    if (tabs.SelectedTab == null)
                        return;
                    DockablePaneBase picked = (DockablePaneBase)tabs.SelectedTab.Tag;
                    group.SelectedTab = picked;
                    // The pane whose tab is picked is activated once this tab control's own event is over, as activating
                    // may lay the group out anew.
                    mHost.BeginInvoke((Action)(() => ActivatePane(picked)));
                };
                // The tab control takes the focus on a click, which deactivates the pane; a click on the tab already picked
                // activates its pane again once the click is over.
                tabs.MouseDown += delegate { mHost.BeginInvoke((Action)(() => ActivatePane(group.SelectedTab))); };
                return tabs;
            }
            // Split groups stack their panes top to bottom, sharing the height.
            TableLayoutPanel table = new TableLayoutPanel { RowCount = shown.Count, ColumnCount = 1 };
            for (int i = 0; i < shown.Count; i++)
            {
                table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / shown.Count));
                Control c = BuildPane(shown[i]);
                c.Dock = DockStyle.Fill;
                table.Controls.Add(c, 0, i);
            }
            return table;
        }

        private Control BuildPane(DockablePaneBase pane)
        {
            if (pane is DockableControlPane cp)
                return CreateFrame(cp);
            return BuildContent((DockableGroupPane)pane);
        }

        // A captioned frame around a pane's control, with pin and close buttons.
        private Control CreateFrame(DockableControlPane pane)
        {
            Panel frame = new Panel { Tag = pane };
            Panel caption = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
            Label text = new Label { Text = pane.Text, Dock = DockStyle.Fill, ForeColor = SystemColors.ActiveCaptionText, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            text.Click += delegate { ActivatePane(pane); };
            pane.mFrameCaption = text;
            caption.Controls.Add(text);
            if (Allowed(pane, ps => ps.AllowPin))
            {
                Button pin = new Button { Text = pane.Pinned ? "-" : "|", Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat, TabStop = false };
                pin.Click += delegate { ClickPaneButton(pane, PaneButton.Pin); };
                caption.Controls.Add(pin);
            }
            if (ShowCloseButton && Allowed(pane, ps => ps.AllowClose))
            {
                Button close = new Button { Text = "x", Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat, TabStop = false };
                close.Click += delegate { ClickPaneButton(pane, PaneButton.Close); };
                caption.Controls.Add(close);
            }
            // Only the manager's DefaultPaneSettings decides the double-click action here. Only
            // TogglePinned and AutoHide do anything; any other action, such as switching between
            // docked and floating, does nothing in this stub.
            caption.DoubleClick += delegate { if (DefaultPaneSettings.DoubleClickAction == PaneDoubleClickAction.TogglePinned) pane.Pinned = !pane.Pinned; else if (DefaultPaneSettings.DoubleClickAction == PaneDoubleClickAction.AutoHide) pane.Pinned = false; };
            pane.Control.Dock = DockStyle.Fill;
            frame.Controls.Add(pane.Control);
            frame.Controls.Add(caption);
            return frame;
        }

        // ---- persistence ----

        private const string cMagic = "DockLayout/1";

        public void SaveAsBinary(Stream stream)
        {
            BinaryWriter w = new BinaryWriter(stream, System.Text.Encoding.UTF8);
            w.Write(cMagic);
            w.Write(DockAreas.Count);
            foreach (DockAreaPane a in DockAreas.mList)
            {
                w.Write((int)a.DockedLocation);
                w.Write(a.FloatingLocation.X);
                w.Write(a.FloatingLocation.Y);
                WritePane(w, a);
            }
            w.Write(mActive != null ? mActive.Key : "");
            w.Flush();
        }

        private static void WritePane(BinaryWriter w, DockablePaneBase p)
        {
            bool group = p is DockableGroupPane;
            w.Write(group);
            w.Write(p.Key ?? "");
            w.Write(p.Text ?? "");
            w.Write(p.Closed);
            w.Write(p.Pinned);
            w.Write(p.Size.Width);
            w.Write(p.Size.Height);
            w.Write(p.FlyoutSize.Width);
            w.Write(p.FlyoutSize.Height);
            if (group)
            {
                DockableGroupPane g = (DockableGroupPane)p;
                w.Write((int)g.ChildPaneStyle);
                w.Write((int)g.GroupSettings.TabLocation);
                w.Write(g.SelectedTabIndex);
                w.Write(g.Panes.Count);
                foreach (DockablePaneBase child in g.Panes)
                    WritePane(w, child);
            }
        }

        // Rebuilds the areas as saved around the control panes this manager holds (matched by key); panes the layout
        // doesn't name stay in areas of their own where they were.
        public void LoadFromBinary(Stream stream)
        {
            BinaryReader r = new BinaryReader(stream, System.Text.Encoding.UTF8);
            if (r.ReadString() != cMagic)
                throw new InvalidDataException("The stream does not hold a dock layout.");
            FlyIn();
            Dictionary<string, DockableControlPane> byKey = new Dictionary<string, DockableControlPane>();
            foreach (DockableControlPane cp in ControlPanes.mList)
                byKey[cp.Key] = cp;
            List<DockAreaPane> oldAreas = DockAreas.mList.ToList();
            Dictionary<DockableControlPane, DockAreaPane> oldHome = new Dictionary<DockableControlPane, DockAreaPane>();
            foreach (DockableControlPane cp in ControlPanes.mList)
            {
                if (cp.DockAreaPane != null)
                    oldHome[cp] = cp.DockAreaPane;
            }
            SuspendLayout();
            try
            {
                List<DockAreaPane> newAreas = new List<DockAreaPane>();
                HashSet<DockableControlPane> placed = new HashSet<DockableControlPane>();
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    DockedLocation loc = (DockedLocation)r.ReadInt32();
                    Point floating = new Point(r.ReadInt32(), r.ReadInt32());
                    DockAreaPane area = new DockAreaPane(loc, "");
                    area.FloatingLocation = floating;
                    ReadPane(r, area, byKey, placed);
                    if (area.Panes.Count > 0)
                        newAreas.Add(area);
                }
                string activeKey = r.ReadString();
                foreach (DockAreaPane old in oldAreas)
                {
                    DockAreaPane keep = null;
                    foreach (DockableControlPane cp in oldHome.Where(kv => kv.Value == old).Select(kv => kv.Key))
                    {
                        if (placed.Contains(cp))
                            continue;
                        if (keep == null)
                        {
                            keep = new DockAreaPane(old.DockedLocation, old.Key);
                            keep.ChildPaneStyle = old.ChildPaneStyle;
                            keep.Size = old.Size;
                            newAreas.Add(keep);
                        }
                        keep.Panes.Add(cp);
                    }
                }
                foreach (DockAreaPane old in oldAreas)
                {
                    foreach (DockablePaneBase p in old.Panes.ToList())
                    {
                        if (p is DockableGroupPane g && !(p is DockAreaPane))
                            g.Panes.Clear();
                    }
                    old.Panes.Clear();
                    RemoveArea(old);
                }
                foreach (DockAreaPane a in newAreas)
                {
                    DockAreas.mList.Add(a);
                    Attach(a);
                }
                if (activeKey.Length > 0 && byKey.TryGetValue(activeKey, out DockableControlPane act) && act.IsVisible)
                    mActive = act;
                else if (mActive != null && !mActive.IsVisible)
                    mActive = null;
            }
            finally
            {
                ResumeLayout();
            }
            Relayout();
        }

        private static void ReadPane(BinaryReader r, DockablePaneBase target, Dictionary<string, DockableControlPane> byKey, HashSet<DockableControlPane> placed)
        {
            bool group = r.ReadBoolean();
            string key = r.ReadString();
            string text = r.ReadString();
            bool closed = r.ReadBoolean();
            bool pinned = r.ReadBoolean();
            Size size = new Size(r.ReadInt32(), r.ReadInt32());
            Size flyout = new Size(r.ReadInt32(), r.ReadInt32());
            if (target != null)
            {
                target.Key = key;
                target.SetClosedSilently(closed);
                target.SetPinnedSilently(pinned);
                target.Size = size;
                target.FlyoutSize = flyout;
            }
            if (!group)
                return;
            DockableGroupPane g = (DockableGroupPane)target;
            ChildPaneStyle style = (ChildPaneStyle)r.ReadInt32();
            Location tabLocation = (Location)r.ReadInt32();
            int selected = r.ReadInt32();
            int n = r.ReadInt32();
            if (g != null)
            {
                g.ChildPaneStyle = style;
                g.GroupSettings.TabLocation = tabLocation;
                g.Text = text;
            }
            for (int i = 0; i < n; i++)
            {
                // Peek the child's kind and key to find or make it.
                long pos = r.BaseStream.Position;
                bool childGroup = r.ReadBoolean();
                string childKey = r.ReadString();
                r.BaseStream.Position = pos;
                DockablePaneBase child = null;
                if (childGroup)
                    child = new DockableGroupPane(childKey);
                else if (byKey.TryGetValue(childKey, out DockableControlPane cp) && !placed.Contains(cp))
                {
                    cp.Parent?.Panes.Remove(cp);
                    placed.Add(cp);
                    child = cp;
                }
                ReadPane(r, child, byKey, placed);
                if (child != null && g != null && (!(child is DockableGroupPane cg) || cg.Panes.Count > 0))
                    g.Panes.Add(child);
            }
            if (g != null && selected >= 0 && selected < g.Panes.Count)
                g.SelectedTab = g.Panes[selected];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mHost is Form form)
                    form.KeyDown -= Host_KeyDown;
                foreach (DockAreaPane a in DockAreas.mList)
                {
                    DetachControls(a.mFloatForm);
                    a.mFloatForm?.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }

    // The strip along a side of the host that lists that side's unpinned panes; clicking one flies it out.
    public class UnpinnedTabArea : FlowLayoutPanel
    {
        private UltraDockManager mOwner;

        public UltraDockManager Owner
        {
            get { return mOwner; }
            set
            {
                mOwner?.mUnpinnedAreas.Remove(this);
                mOwner = value;
                if (value != null && !value.mUnpinnedAreas.Contains(this))
                    value.mUnpinnedAreas.Add(this);
            }
        }

        private DockedLocation Side
        {
            get
            {
                switch (Dock)
                {
                    case DockStyle.Right: return DockedLocation.DockedRight;
                    case DockStyle.Top: return DockedLocation.DockedTop;
                    case DockStyle.Bottom: return DockedLocation.DockedBottom;
                    default: return DockedLocation.DockedLeft;
                }
            }
        }

        internal void RefreshTabs()
        {
            SuspendLayout();
            foreach (Control c in Controls.Cast<Control>().ToList())
                c.Dispose();
            bool vertical = Dock == DockStyle.Left || Dock == DockStyle.Right;
            FlowDirection = vertical ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            int count = 0;
            if (mOwner != null)
            {
                foreach (DockableControlPane pane in mOwner.ControlPanes)
                {
                    if (pane.Pinned || pane.Closed || pane.DockAreaPane == null || pane.DockAreaPane.DockedLocation != Side)
                        continue;
                    DockableControlPane target = pane;
                    Button b = new Button { Text = pane.Text, AutoSize = true, FlatStyle = FlatStyle.Flat, Tag = pane, Margin = new Padding(1) };
                    b.Click += delegate { mOwner.FlyOut(target); };
                    Controls.Add(b);
                    count++;
                }
            }
            if (vertical) Width = count > 0 ? 24 : 0; else Height = count > 0 ? 24 : 0;
            ResumeLayout(true);
        }
    }

    // The window an unpinned pane flies out in.
    public class AutoHideControl : Panel
    {
        private UltraDockManager mOwner;

        public AutoHideControl() { Visible = false; BorderStyle = BorderStyle.FixedSingle; }

        public UltraDockManager Owner
        {
            get { return mOwner; }
            set { mOwner = value; if (value != null) value.mAutoHide = this; }
        }
    }
}
