// Stand-in for the UI library's tabbed MDI manager: the MDI parent's children on screen are listed as tabs (one tab strip per tab group) above the MDI client, and picking a tab activates its child.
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
            MdiTabGroupsCollection groups = mManager.TabGroups;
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

        internal MdiTabGroup(UltraTabbedMdiManager manager) { mManager = manager; TabGroups = new MdiTabGroupsCollection(); }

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
        private TableLayoutPanel mStrip;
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

        public bool CanCreateNewGroup { get { return AllTabs().Count() > TabGroups.Count; } }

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
                mClient.Layout += (s, e) => SyncHiddenTabs();
            }
        }
        public void BeginUpdate() { mUpdate++; }
        public void EndUpdate() { if (mUpdate > 0) mUpdate--; Rebuild(); }

        private IEnumerable<MdiTab> AllTabs() { return TabGroups.SelectMany(g => g.mTabs); }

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
                tab.mGroup = TabGroups.mList[0];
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
            if (group != null && group.mTabs.Count == 0)
                TabGroups.mList.Remove(group);
        }

        private void Parent_MdiChildActivate(object sender, EventArgs e)
        {
            if (mParent.ActiveMdiChild != null)
                AddForm(mParent.ActiveMdiChild);
            MdiTab tab = ActiveTab;
            if (tab != null && tab.mGroup != null)
            {
                tab.mGroup.SelectedTab = tab;
                if (mEnabled && tab.Form.WindowState != FormWindowState.Maximized)
                    tab.Form.WindowState = FormWindowState.Maximized;
                Rebuild();
            }
        }

        // One header-only tab control per group, side by side (or stacked), sized by each group's extent.
        internal void Rebuild()
        {
            if (mUpdate > 0 || mParent == null || mBuilding)
                return;
            mBuilding = true;
            try
            {
                if (mStrip == null)
                {
                    mStrip = new TableLayoutPanel { Dock = DockStyle.Top, Height = 26, Name = "MdiTabStrip" };
                    mParent.Controls.Add(mStrip);
                    mClient?.BringToFront();
                }
                mStrip.SuspendLayout();
                foreach (Control c in mStrip.Controls.Cast<Control>().ToList())
                    c.Dispose();
                mStrip.Controls.Clear();
                mStrip.ColumnStyles.Clear();
                mStrip.RowStyles.Clear();
                List<MdiTabGroup> groups = TabGroups.Where(g => g.mTabs.Count > 0).ToList();
                bool vertical = Orientation == Orientation.Horizontal;
                mStrip.ColumnCount = vertical ? 1 : Math.Max(1, groups.Count);
                mStrip.RowCount = vertical ? Math.Max(1, groups.Count) : 1;
                mStrip.Height = 26 * (vertical ? Math.Max(1, groups.Count) : 1);
                int total = Math.Max(1, groups.Sum(g => Math.Max(1, g.ClientExtent)));
                for (int i = 0; i < groups.Count; i++)
                {
                    MdiTabGroup group = groups[i];
                    float pct = 100f * Math.Max(1, group.ClientExtent) / total;
                    if (vertical) mStrip.RowStyles.Add(new RowStyle(SizeType.Absolute, 26));
                    else mStrip.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, pct));
                    TabControl tabs = new TabControl { Dock = DockStyle.Fill, Margin = Padding.Empty, ShowToolTips = true };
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
                        MdiTab t = tabs.SelectedTab?.Tag as MdiTab;
                        if (t != null && tabs.GetTabRect(tabs.SelectedIndex).Contains(e.Location) && mParent.ActiveMdiChild == t.Form)
                            AlreadyActiveTabClicked?.Invoke(this, new MdiTabEventArgs(t));
                    };
                    if (vertical) mStrip.Controls.Add(tabs, 0, i); else mStrip.Controls.Add(tabs, i, 0);
                }
                mStrip.Visible = mEnabled && groups.Count > 0;
                mStrip.ResumeLayout(true);
            }
            finally
            {
                mBuilding = false;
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
