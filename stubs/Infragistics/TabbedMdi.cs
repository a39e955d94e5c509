// Stand-in for the UI library's tabbed MDI manager: the MDI parent's children on screen are listed as tabs (one tab strip per tab group) above the MDI client, and picking a tab activates its child.
// Each tab group has its part of the MDI client (groups stacked or side by side, a group of groups sharing its part likewise), which its windows fill, its selected one in front; its tab strip lies above the client at the same place across, one strip row per row of groups.
// The tab of a child that is hidden or has left the MDI client is kept aside, in no group, and joins a group when the child is shown again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinTabs
{
    public enum TabCloseButtonLocation { Tab = 1 }
    public enum TabCloseButtonVisibility { Default }
}

namespace Infragistics.Win.UltraWinTabbedMdi
{
    public enum MdiClientBorderStyle { Default }
    public enum RelativePosition { Before, After }

    public delegate string TabGetFullPathEventHandler(MdiTab tab);
    public delegate void MdiTabEventHandler(object sender, MdiTabEventArgs e);

    public class MdiTabEventArgs : EventArgs
    {
        public MdiTabEventArgs(MdiTab tab) { Tab = tab; }
        public MdiTab Tab { get; }
    }

    public class MdiTabSettings
    {
        internal MdiTabSettings() { }
        public DefaultableBoolean DisplayFormIcon { get; set; }
        public Appearance TabAppearance { get; } = new Appearance();
        public Appearance HotTrackTabAppearance { get; } = new Appearance();
        public Infragistics.Win.UltraWinTabs.TabCloseButtonVisibility CloseButtonVisibility { get; set; }
    }

    public class MdiTabGroupSettings
    {
        internal MdiTabGroupSettings() { }
        public Size TabPadding { get; set; }
        public DefaultableBoolean ShowTabListButton { get; set; }
        public DefaultableBoolean ShowPartialTabs { get; set; }
        public Infragistics.Win.UltraWinTabs.TabCloseButtonLocation CloseButtonLocation { get; set; }
    }

    public class MdiTab
    {
        internal readonly UltraTabbedMdiManager mManager;
        internal MdiTabGroup mGroup;
        private string mText;

        internal MdiTab(UltraTabbedMdiManager manager, Form form)
        {
            mManager = manager;
            Form = form;
        }

        public Form Form { get; }
        public string Text { get { return mText ?? Form.Text; } set { mText = value; mManager.Rebuild(); } }
        public string ToolTip { get; set; }
        public MdiTabGroup TabGroup { get { return mGroup; } }
        public bool IsSelected { get { return mGroup != null && mGroup.SelectedTab == this; } }

        public void Activate()
        {
            if (mGroup != null)
                mGroup.SelectedTab = this;
            if (Form.MdiParent != null && Form.MdiParent.ActiveMdiChild != Form)
                Form.Activate();
            mManager.Rebuild();
        }

        // Scrolls the tab into view: the strip shows every tab, so selecting it is enough.
        public void EnsureTabInView()
        {
            mManager.Rebuild();
        }

        public void MoveToGroup(MdiTabGroup group)
        {
            if (group == mGroup || group == null)
                return;
            MdiTabGroup old = mGroup;
            old?.mTabs.Remove(this);
            group.mTabs.Add(this);
            mGroup = group;
            mManager.RemoveIfEmpty(old);
            mManager.Rebuild();
        }

        public MdiTabGroup MoveToNewGroup() { return MoveToNewGroup(null, RelativePosition.After, mManager.Orientation); }

        public MdiTabGroup MoveToNewGroup(MdiTabGroup relativeTo, RelativePosition position, Orientation orientation)
        {
            MdiTabGroup group = new MdiTabGroup(mManager);
            MdiTabGroupsCollection groups = relativeTo == null ? mManager.TabGroups : relativeTo.Siblings;
            if (relativeTo != null && orientation != (relativeTo.mParentGroup?.mOrientation ?? mManager.Orientation))
            {
                // Across the way its siblings lie: a group of groups takes its place and shares its part between the two.
                MdiTabGroup pair = new MdiTabGroup(mManager) { mParentGroup = relativeTo.mParentGroup, mOrientation = orientation, ClientExtent = relativeTo.ClientExtent };
                groups.mList[groups.mList.IndexOf(relativeTo)] = pair;
                pair.TabGroups.mList.Add(relativeTo);
                relativeTo.mParentGroup = pair;
                groups = pair.TabGroups;
            }
            group.mParentGroup = relativeTo?.mParentGroup;
            int index = relativeTo == null ? groups.Count : groups.mList.IndexOf(relativeTo) + (position == RelativePosition.After ? 1 : 0);
            groups.mList.Insert(Math.Max(0, Math.Min(index, groups.Count)), group);
            MoveToGroup(group);
            return group;
        }

        public override string ToString() { return Text; }
    }

    public class MdiTabGroup
    {
        internal readonly List<MdiTab> mTabs = new List<MdiTab>();
        private readonly UltraTabbedMdiManager mManager;
        private MdiTab mSelected;
        internal MdiTabGroup mParentGroup;      // the group of groups it is in, null at the top
        internal Orientation mOrientation;      // how its own groups lie
        internal Rectangle mBounds;             // its part of the MDI client

        internal MdiTabGroup(UltraTabbedMdiManager manager) { mManager = manager; TabGroups = new MdiTabGroupsCollection(); }

        internal MdiTabGroupsCollection Siblings { get { return mParentGroup?.TabGroups ?? mManager.TabGroups; } }

        public int ClientExtent { get; set; } = 100;
        public MdiTabGroupsCollection TabGroups { get; }
        public bool HasTabGroups { get { return TabGroups.Count > 0; } }
        internal MdiTab SelectedTab
        {
            get { return mSelected != null && mTabs.Contains(mSelected) ? mSelected : mTabs.FirstOrDefault(); }
            set { mSelected = value; }
        }
    }

    public class MdiTabGroupsCollection : IEnumerable<MdiTabGroup>, IEnumerable
    {
        internal readonly List<MdiTabGroup> mList = new List<MdiTabGroup>();
        internal MdiTabGroupsCollection() { }
        public int Count { get { return mList.Count; } }
        public IEnumerator<MdiTabGroup> GetEnumerator() { return mList.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTabbedMdiManager : Component, ISupportInitialize
    {
        private Form mParent;
        private MdiClient mClient;
        private Panel mStrip;
        private bool mEnabled = true;
        private int mUpdate;
        private bool mBuilding;
        private readonly List<MdiTab> mHiddenTabs = new List<MdiTab>();

        public UltraTabbedMdiManager(IContainer container) { container?.Add(this); }

        public MdiTabGroupsCollection TabGroups { get; } = new MdiTabGroupsCollection();
        public MdiTabSettings TabSettings { get; } = new MdiTabSettings();
        public MdiTabGroupSettings TabGroupSettings { get; } = new MdiTabGroupSettings();
        public DefaultableBoolean AllowNestedTabGroups { get; set; }
        public int SplitterWidth { get; set; }
        public MdiClientBorderStyle BorderStyle { get; set; }
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public TabGetFullPathEventHandler TabGetFullPathEventHandler { get; set; }

        public event MdiTabEventHandler AlreadyActiveTabClicked;

        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; Rebuild(); }
        }

        // No MaxTabGroups is set, so there is no limit to the number of tab groups.
        public bool CanCreateNewGroup { get { return true; } }

        public MdiTab ActiveTab { get { return mParent == null ? null : TabFromForm(mParent.ActiveMdiChild); } }

        public Form MdiParent
        {
            get { return mParent; }
            set
            {
                if (mParent != null)
                    mParent.MdiChildActivate -= Parent_MdiChildActivate;
                mParent = value;
                if (mParent != null)
                {
                    mParent.MdiChildActivate += Parent_MdiChildActivate;
                    EnsureClient();
                }
            }
        }

        void ISupportInitialize.BeginInit() { mUpdate++; }
        void ISupportInitialize.EndInit() { EnsureClient(); EndUpdate(); }

        // The MDI client exists once the parent is an MDI container; new children are tabbed as they join it.
        private void EnsureClient()
        {
            if (mClient != null || mParent == null)
                return;
            mClient = mParent.Controls.OfType<MdiClient>().FirstOrDefault();
            if (mClient != null)
            {
                mClient.ControlAdded += (s, e) => { if (e.Control is Form f) AddForm(f); };
                mClient.Layout += (s, e) => { SyncHiddenTabs(); Arrange(); };
            }
        }
        public void BeginUpdate() { mUpdate++; }
        public void EndUpdate() { if (mUpdate > 0) mUpdate--; Rebuild(); }

        private IEnumerable<MdiTab> AllTabs() { return Leaves(TabGroups).SelectMany(g => g.mTabs); }

        // The groups that hold tabs, in order, those within a group of groups in its place.
        private static IEnumerable<MdiTabGroup> Leaves(MdiTabGroupsCollection groups)
        {
            return groups.SelectMany(g => g.HasTabGroups ? Leaves(g.TabGroups) : new[] { g });
        }

        public MdiTab TabFromForm(Form form)
        {
            if (form == null)
                return null;
            return AllTabs().Concat(mHiddenTabs).FirstOrDefault(t => t.Form == form);
        }

        private bool OnScreen(Form form) { return form.Visible && form.MdiParent == mParent; }

        // Puts the tabs of children hidden or taken off the MDI client aside, and those of children shown again into the
        // first group. Mono raises no VisibleChanged for the Hide of a maximized MDI child, but lays out the MDI client.
        private void SyncHiddenTabs()
        {
            if (mBuilding)
                return;
            bool changed = false;
            foreach (MdiTab tab in AllTabs().Where(t => !OnScreen(t.Form)).ToList())
            {
                MdiTabGroup g = tab.mGroup;
                g.mTabs.Remove(tab);
                tab.mGroup = null;
                mHiddenTabs.Add(tab);
                RemoveIfEmpty(g);
                changed = true;
            }
            foreach (MdiTab tab in mHiddenTabs.Where(t => OnScreen(t.Form)).ToList())
            {
                mHiddenTabs.Remove(tab);
                if (TabGroups.Count == 0)
                    TabGroups.mList.Add(new MdiTabGroup(this));
                tab.mGroup = Leaves(TabGroups).First();
                tab.mGroup.mTabs.Add(tab);
                changed = true;
            }
            if (changed)
                Rebuild();
        }

        private void AddForm(Form form)
        {
            if (TabFromForm(form) == null)
            {
                EnsureClient();
                MdiTab tab = new MdiTab(this, form);
                mHiddenTabs.Add(tab);
                form.TextChanged += delegate { Rebuild(); };
                form.FormClosed += delegate
                {
                    MdiTabGroup g = tab.mGroup;
                    g?.mTabs.Remove(tab);
                    mHiddenTabs.Remove(tab);
                    RemoveIfEmpty(g);
                    Rebuild();
                };
            }
            SyncHiddenTabs();
        }

        internal void RemoveIfEmpty(MdiTabGroup group)
        {
            if (group != null && group.mTabs.Count == 0 && !group.HasTabGroups)
            {
                group.Siblings.mList.Remove(group);
                RemoveIfEmpty(group.mParentGroup);
            }
        }

        private void Parent_MdiChildActivate(object sender, EventArgs e)
        {
            if (mParent.ActiveMdiChild != null)
                AddForm(mParent.ActiveMdiChild);
            MdiTab tab = ActiveTab;
            if (tab != null && tab.mGroup != null)
            {
                tab.mGroup.SelectedTab = tab;
                Rebuild();
            }
        }

        // One header-only tab control per group, put in place by Place.
        internal void Rebuild()
        {
            if (mUpdate > 0 || mParent == null || mBuilding)
                return;
            mBuilding = true;
            try
            {
                if (mStrip == null)
                {
                    mStrip = new Panel { Dock = DockStyle.Top, Height = 26, Name = "MdiTabStrip" };
                    mParent.Controls.Add(mStrip);
                    mClient?.BringToFront();
                }
                // The active window's tab is the one its group shows.
                MdiTab active = ActiveTab;
                if (active?.mGroup != null)
                    active.mGroup.SelectedTab = active;
                mStrip.SuspendLayout();
                foreach (Control c in mStrip.Controls.Cast<Control>().ToList())
                    c.Dispose();
                mStrip.Controls.Clear();
                List<MdiTabGroup> groups = Leaves(TabGroups).ToList();
                foreach (MdiTabGroup group in groups)
                {
                    // Shown once in place: one made under the pointer and moved away would keep the pointer and show its tool tip there.
                    TabControl tabs = new TabControl { Margin = Padding.Empty, ShowToolTips = true, Tag = group, Visible = false };
                    foreach (MdiTab tab in group.mTabs)
                    {
                        string tip = tab.ToolTip;
                        if (string.IsNullOrEmpty(tip) && TabGetFullPathEventHandler != null)
                            tip = TabGetFullPathEventHandler(tab);
                        tabs.TabPages.Add(new TabPage(tab.Text) { Tag = tab, ToolTipText = tip ?? "" });
                    }
                    tabs.SelectedIndex = group.mTabs.IndexOf(group.SelectedTab);
                    tabs.Selected += (s, e) =>
                    {
                        // Activating rebuilds the strip, so it waits until this tab control's own event is over.
                        if (!mBuilding && e.TabPage?.Tag is MdiTab t)
                            mParent.BeginInvoke((Action)t.Activate);
                    };
                    tabs.MouseClick += (s, e) =>
                    {
                        // A click on the selected tab activates its window, as the only tab of a group raises no Selected.
                        MdiTab t = tabs.SelectedTab?.Tag as MdiTab;
                        if (t == null || !tabs.GetTabRect(tabs.SelectedIndex).Contains(e.Location))
                            return;
                        if (mParent.ActiveMdiChild == t.Form)
                            AlreadyActiveTabClicked?.Invoke(this, new MdiTabEventArgs(t));
                        else
                            mParent.BeginInvoke((Action)t.Activate);
                    };
                    mStrip.Controls.Add(tabs);
                }
                mStrip.Visible = mEnabled && groups.Count > 0;
                mStrip.ResumeLayout(true);
                Place();
            }
            finally
            {
                mBuilding = false;
            }
        }

        // Fits the windows and tab strips to the MDI client as it is now.
        private void Arrange()
        {
            if (mUpdate > 0 || mParent == null || mBuilding || mStrip == null)
                return;
            mBuilding = true;
            try
            {
                Place();
            }
            finally
            {
                mBuilding = false;
            }
        }

        private void Place()
        {
            // A window of a tab group takes its size and place from its group, so it offers no maximize or minimize box while
            // the tabs are on (Mono lays out the boxes of a window on screen anew when its border style is set).
            foreach (Form form in AllTabs().Select(t => t.Form).Where(f => f.MaximizeBox == mEnabled))
            {
                form.MaximizeBox = form.MinimizeBox = !mEnabled;
                form.FormBorderStyle = form.FormBorderStyle;
            }
            if (!mEnabled || mClient == null)
                return;
            List<TabControl> strips = mStrip.Controls.OfType<TabControl>().ToList();
            Func<List<int>> rowTops = () =>
            {
                Place(TabGroups, Orientation, mClient.ClientRectangle);
                return strips.Select(t => ((MdiTabGroup)t.Tag).mBounds.Y).Distinct().OrderBy(y => y).ToList();
            };
            List<int> rows = rowTops();
            if (mStrip.Height != 26 * Math.Max(1, rows.Count))
            {
                // The client shrinks or grows with the strip, one row for each row of groups.
                mStrip.Height = 26 * Math.Max(1, rows.Count);
                rows = rowTops();
            }
            float across = (float)mStrip.ClientSize.Width / Math.Max(1, mClient.ClientSize.Width);
            Form active = mParent.ActiveMdiChild;
            foreach (TabControl tabs in strips)
            {
                MdiTabGroup group = (MdiTabGroup)tabs.Tag;
                Rectangle r = group.mBounds;
                tabs.Bounds = new Rectangle((int)(r.X * across), 26 * rows.IndexOf(r.Y), (int)(r.Width * across), 26);
                tabs.Visible = true;
                foreach (MdiTab tab in group.mTabs)
                {
                    // A window maximized or minimized (from its window menu, or in code) is put back once Mono's change of its
                    // state is over: Mono lays the MDI client out midway through it, and a window put back there kept the
                    // maximized window's title bar, whose close box does nothing. Put back, it takes its group's place and size
                    // again, which Mono leaves at the minimized window's bounds.
                    if (tab.Form.WindowState != FormWindowState.Normal)
                        mParent.BeginInvoke((Action)(() => { tab.Form.WindowState = FormWindowState.Normal; Arrange(); }));
                    else
                        tab.Form.Bounds = r;
                }
                if (group.SelectedTab != null && group.SelectedTab.Form != active)
                    group.SelectedTab.Form.BringToFront();
            }
            active?.BringToFront();
        }

        // Gives each group its share of the area by its extent, stacked downwards when the orientation is Horizontal, else
        // side by side; a group of groups shares its part among its own.
        private static void Place(MdiTabGroupsCollection groups, Orientation orientation, Rectangle area)
        {
            bool stacked = orientation == Orientation.Horizontal;
            int length = stacked ? area.Height : area.Width;
            int total = Math.Max(1, groups.Sum(g => Math.Max(1, g.ClientExtent))), done = 0;
            foreach (MdiTabGroup group in groups)
            {
                int from = length * done / total;
                done += Math.Max(1, group.ClientExtent);
                int to = length * done / total;
                group.mBounds = stacked ? new Rectangle(area.X, area.Y + from, area.Width, to - from) : new Rectangle(area.X + from, area.Y, to - from, area.Height);
                if (group.HasTabGroups)
                    Place(group.TabGroups, group.mOrientation, group.mBounds);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mParent != null)
                mParent.MdiChildActivate -= Parent_MdiChildActivate;
            base.Dispose(disposing);
        }
    }
}
