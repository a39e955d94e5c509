// Stand-in for the UI library's tab control: a header strip (a Windows Forms TabControl used for its tabs only) over tab page panels, of which the selected one is shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinTabControl
{
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab tab) { Tab = tab; }
        public UltraTab Tab { get; }
    }

    public class SelectedTabChangingEventArgs : EventArgs
    {
        public SelectedTabChangingEventArgs() { }
    }

    public class UltraTabPageControl : Panel
    {
        public UltraTab Tab { get; internal set; }
        public UltraTabControlBase TabControl { get { return Tab == null ? null : Tab.mOwner; } }

        // Fills the area with the color behind the page (its parent's), so the page looks transparent.
        protected void PaintTransparentBackground(Graphics graphics, Rectangle rect)
        {
            using (SolidBrush brush = new SolidBrush(Parent != null ? Parent.BackColor : BackColor))
                graphics.FillRectangle(brush, rect);
        }
    }

    public class UltraTabSharedControlsPage : Panel
    {
    }

    public class UltraTab
    {
        internal UltraTabControlBase mOwner;
        private string mText = "";
        private bool mVisible = true;
        private UltraTabPageControl mPage;

        public UltraTab() { }
        // The designer's form; the flag asks for the tab's page, which the owner creates when the tab is added.
        public UltraTab(bool createTabPage) { }
        public UltraTab(string key) : this(key, key) { }
        public UltraTab(string key, string text) { mText = text ?? ""; }

        public Appearance Appearance { get; } = new Appearance();
        public string Text { get { return mText; } set { mText = value ?? ""; mOwner?.RefreshHeader(); } }
        public bool Visible { get { return mVisible; } set { if (mVisible != value) { mVisible = value; mOwner?.TabVisibilityChanged(this); } } }
        public int Index { get { return mOwner == null ? -1 : mOwner.Tabs.IndexOf(this); } }
        public bool Selected { get { return mOwner != null && mOwner.SelectedTab == this; } set { if (value && mOwner != null) mOwner.SelectedTab = this; } }

        // The tab's place in the display order (hidden tabs keep their places); setting it moves the tab there.
        public int VisibleIndex
        {
            get { return mOwner == null || !mVisible ? -1 : mOwner.VisibleTabs.IndexOf(this); }
            set { mOwner?.Tabs.MoveToVisibleIndex(this, value); }
        }

        public UltraTabPageControl TabPage
        {
            get { return mPage; }
            set
            {
                mPage = value;
                if (value != null)
                    value.Tab = this;
                mOwner?.ShowSelectedPage();
            }
        }

        public override string ToString() { return Text; }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>, IEnumerable
    {
        private readonly List<UltraTab> mList = new List<UltraTab>();
        private readonly UltraTabControlBase mOwner;
        internal UltraTabsCollection(UltraTabControlBase owner) { mOwner = owner; }

        public int Count { get { return mList.Count; } }
        public UltraTab this[int index] { get { return mList[index]; } }
        internal int IndexOf(UltraTab tab) { return mList.IndexOf(tab); }
        internal bool Contains(UltraTab tab) { return mList.Contains(tab); }

        public UltraTab Add(UltraTab tab)
        {
            tab.mOwner = mOwner;
            mList.Add(tab);
            mOwner.TabsChanged();
            return tab;
        }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab t in tabs)
            {
                t.mOwner = mOwner;
                mList.Add(t);
            }
            mOwner.TabsChanged();
        }

        public void Remove(UltraTab tab)
        {
            if (!mList.Remove(tab))
                return;
            tab.mOwner = null;
            mOwner.TabsChanged();
        }

        internal void MoveToVisibleIndex(UltraTab tab, int visibleIndex)
        {
            if (!mList.Remove(tab))
                return;
            mList.Insert(Math.Max(0, Math.Min(visibleIndex, mList.Count)), tab);
            mOwner.TabsChanged();
        }

        public IEnumerator<UltraTab> GetEnumerator() { return mList.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTabControlBase : ContainerControl, ISupportInitialize
    {
        private readonly System.Windows.Forms.TabControl mHeader;
        private UltraTab mSelected;
        private int mUpdate;
        private bool mSyncing;

        public UltraTabControlBase()
        {
            Tabs = new UltraTabsCollection(this);
            mHeader = new System.Windows.Forms.TabControl { Dock = DockStyle.Top, Height = 24, TabStop = false };
            mHeader.Selecting += Header_Selecting;
            mHeader.MouseClick += (s, e) => OnClick(new MouseEventArgs(e.Button, e.Clicks, e.X + mHeader.Left, e.Y + mHeader.Top, e.Delta));
            Controls.Add(mHeader);
        }

        public UltraTabsCollection Tabs { get; }
        public Appearance Appearance { get; } = new Appearance();
        /// <summary>
        /// Stored only: nothing here draws through the filter, unlike the library, whose control
        /// calls its draw filter as its elements paint.
        /// </summary>
        public IUIElementDrawFilter DrawFilter { get; set; }
        /// <summary>
        /// Stored only: the header tabs here keep their native padding, unlike the library, which
        /// pads each tab by this size.
        /// </summary>
        public Size TabPadding { get; set; }
        public UltraTabSharedControlsPage SharedControlsPage { get; set; }
        public UltraTab ActiveTab { get { return mSelected; } set { SelectedTab = value; } }
        // The tabs in display order, hidden ones in their places.
        public List<UltraTab> VisibleTabs { get { return Tabs.ToList(); } }
        public bool IsUpdating { get { return mUpdate > 0; } }
        public AlphaBlendMode AlphaBlendMode { get; set; }
        public ControlUIElementBase ControlUIElement { get { return new ControlUIElementBase(this); } }

        public Size TabPageSize
        {
            get { return new Size(ClientSize.Width, Math.Max(0, ClientSize.Height - (mHeader.Visible ? mHeader.Height : 0))); }
        }

        public event SelectedTabChangedEventHandler SelectedTabChanged;

        public UltraTab SelectedTab
        {
            get { return mSelected; }
            set
            {
                if (mSelected == value)
                    return;
                if (value != null)
                    OnSelectedTabChanging(new SelectedTabChangingEventArgs());
                mSelected = value;
                ShowSelectedPage();
                RefreshHeader();
                OnSelectedTabChanged(new SelectedTabChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Does nothing here, and no event is raised before a change, so a change cannot be
        /// cancelled; the library instead raises SelectedTabChanging, whose handler can cancel the
        /// change.
        /// </summary>
        protected virtual void OnSelectedTabChanging(SelectedTabChangingEventArgs e) { }
        protected virtual void OnSelectedTabChanged(SelectedTabChangedEventArgs e) { SelectedTabChanged?.Invoke(this, e); }

        // The visible tab whose header holds the point (in this control's coordinates), or null.
        protected UltraTab TabFromPoint(Point point)
        {
            Point p = new Point(point.X - mHeader.Left, point.Y - mHeader.Top);
            for (int i = 0; i < mHeader.TabCount; i++)
            {
                if (mHeader.GetTabRect(i).Contains(p))
                    return (UltraTab)mHeader.TabPages[i].Tag;
            }
            return null;
        }

        void ISupportInitialize.BeginInit() { mUpdate++; }
        void ISupportInitialize.EndInit() { EndUpdate(); }
        public void BeginUpdate() { mUpdate++; }
        // The flag asks to repaint at once; the header is rebuilt either way.
        public void EndUpdate(bool invalidate)
        {
            EndUpdate();
        }

        public void EndUpdate()
        {
            if (mUpdate > 0)
                mUpdate--;
            if (mUpdate == 0)
                TabsChanged();
        }

        internal void TabsChanged()
        {
            if (mUpdate > 0)
                return;
            if (mSelected != null && (!Tabs.Contains(mSelected) || !mSelected.Visible))
                mSelected = null;
            if (mSelected == null)
            {
                // The first visible tab is shown without a selection event: nobody chose it.
                mSelected = Tabs.FirstOrDefault(t => t.Visible);
            }
            ShowSelectedPage();
            RefreshHeader();
        }

        internal void TabVisibilityChanged(UltraTab tab)
        {
            if (!tab.Visible && mSelected == tab)
                SelectedTab = Tabs.FirstOrDefault(t => t.Visible);
            TabsChanged();
        }

        // Only the selected tab's page is shown, filling the area under the header.
        internal void ShowSelectedPage()
        {
            foreach (UltraTab t in Tabs)
            {
                UltraTabPageControl page = t.TabPage;
                if (page == null)
                    continue;
                if (page.Parent != this)
                    Controls.Add(page);
                bool show = t == mSelected;
                if (show)
                {
                    page.Dock = DockStyle.Fill;
                    page.BringToFront();
                }
                page.Visible = show;
            }
            // The shared page is always hidden here, so its controls never show, unlike the
            // library, which shows the shared controls on every tab page.
            if (SharedControlsPage != null)
                SharedControlsPage.Visible = false;
        }

        internal void RefreshHeader()
        {
            if (mUpdate > 0)
                return;
            mSyncing = true;
            // Mono's TabControl focuses itself whenever its selected index changes, which the pages added here
            // change too; a disabled header cannot take the focus from where the user has it.
            mHeader.Enabled = mHeader.Focused;
            try
            {
                List<UltraTab> visible = Tabs.Where(t => t.Visible).ToList();
                mHeader.TabPages.Clear();
                foreach (UltraTab t in visible)
                    mHeader.TabPages.Add(new TabPage(t.Text) { Tag = t });
                mHeader.SelectedIndex = mSelected == null ? -1 : visible.IndexOf(mSelected);
                mHeader.Visible = visible.Count > 0;
            }
            finally
            {
                mSyncing = false;
                mHeader.Enabled = true;
            }
        }

        private void Header_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (mSyncing || e.TabPage == null)
                return;
            SelectedTab = (UltraTab)e.TabPage.Tag;
        }
    }

    public class UltraTabControl : UltraTabControlBase
    {
    }
}
