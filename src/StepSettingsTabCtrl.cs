using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using NationalInstruments.TestStand.Utility;


namespace SeqEdit
{
    /// <summary>
    /// Tab control for the step settings panel. It can defer changes to tab visibility during a
    /// refresh and tracks which tab the user chose on purpose.
    /// </summary>
    public class StepSettingsTabCtrl : UltraTabControl
    {
        private class TabRefreshInfo
        {
            private UltraTab mTabToRefresh;
            private bool mVisibleState;

            public TabRefreshInfo(UltraTab tabToRefresh, bool visibleState)
            {
                mTabToRefresh = tabToRefresh;
                mVisibleState = visibleState;
            }

            public UltraTab TabToRefresh
            {
                get { return mTabToRefresh; }
            }

            public bool VisibleState
            {
                get { return mVisibleState; }
            }
        }

        private bool mRefreshing = false;
        private bool mSettingVisibility = false;
        private bool mSelectingTab = false;
        private UltraTab mExplicitlySelectedTab = null;   // to preserve selected tab when user changes or Steps that have different supported tabs.
        private List<TabRefreshInfo> mTabsToRefresh = new List<TabRefreshInfo>();

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // While the control is updating, its element is drawn directly and the base background
            // paint is skipped.
            if (IsUpdating)
            {
                ControlUIElement.Draw(e.Graphics, e.ClipRectangle, true, AlphaBlendMode);
                return;
            }

            base.OnPaintBackground(e);
        }

        private void SetTabVisibleCore(UltraTab tab, bool visible)
        {
            // The flag tells OnSelectedTabChanged that any selection change caused by showing or
            // hiding a tab is automatic, not a choice by the user.
            mSettingVisibility = true;
            tab.Visible = visible;
            mSettingVisibility = false;
        }

        // SelectedTab     - selecting a tab through this property is not remembered as an explicit user selection
        public new UltraTab SelectedTab
        {
            set
            {
                // The flag stops OnSelectedTabChanged from recording this selection as explicit.
                mSelectingTab = true;
                base.SelectedTab = value;
                mSelectingTab = false;
            }

            get { return base.SelectedTab; }
        }

        public void BeginRefresh()
        {
            mRefreshing = true;
            // Any queued changes from an earlier refresh are discarded; refreshes do not nest.
            mTabsToRefresh.Clear();
        }

        public void EndRefresh()
        {
            bool rescheduleTab = false;
            foreach ( TabRefreshInfo tabInfo in mTabsToRefresh )
            {
                UltraTab tab = tabInfo.TabToRefresh;
                bool localVisible = tabInfo.VisibleState;
                // The selected tab is hidden last, after the other tabs have taken their new
                // visibility, so the control has a visible tab to move the selection to.
                if (tab.Selected && !localVisible)
                {
                    // don't want to hide the currently selected tab at this point,
                    // reschedule for end of function
                    rescheduleTab = true;
                    continue;
                }

                SetTabVisibleCore(tab, localVisible);
            }

            if ( rescheduleTab )
            {
                // reschedule selected tab for end
                SetTabVisibleCore(SelectedTab, false);
            }

            mRefreshing = false;
        }

        /// <summary>
        /// Used to determine if tab selected is being done automatically because
        /// we are updating the UI for different Steps selected or if the user explicitly changed
        /// the tab selection. If explicitly changed, we need to save this tab so that when user
        /// adds a new selected Step, we can keep the same selection, assuming step type supports it.
        /// </summary>
        public UltraTab ExplicitlySelectedTab
        {
            get { return mExplicitlySelectedTab; }
            set { mExplicitlySelectedTab = value; }
        }

        #region Overrides

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            if (e.Control is StepSettingsTabPageCtrlBase)
            {
                ((Control)e.Control).Enter += new System.EventHandler(this.TabPageControl_Enter);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            if (e.Control is StepSettingsTabPageCtrlBase)
            {
                ((Control)e.Control).Enter -= new System.EventHandler(this.TabPageControl_Enter);
            }
        }

        #endregion
        /// <summary>
        /// Shows or hides a tab. While refreshing, the change is deferred until EndRefresh().
        /// </summary>
        /// <param name="tab"></param>
        /// <param name="visible"></param>
        public void SetTabVisible(UltraTab tab, bool visible)
        {
            if ( mRefreshing )
            {
                mTabsToRefresh.Add(new TabRefreshInfo(tab, visible));
                return;
            }

            SetTabVisibleCore(tab, visible);
        }

        protected override void OnSelectedTabChanged(SelectedTabChangedEventArgs e)
        {
            base.OnSelectedTabChanged(e);

            if ( e.Tab != null )
            {
                // Every tab page hosted here must derive from StepSettingsTabPageCtrlBase, or this
                // cast throws.
                StepSettingsTabPageCtrlBase pageControl = (StepSettingsTabPageCtrlBase) e.Tab.TabPage;
                pageControl.OnTabPageSelected();

                // need to remember explictly selected tabs
                if (!mSettingVisibility && !mSelectingTab)
                {
                    // Only selections not caused by hiding or showing a tab or by the SelectedTab
                    // setter count as explicit.
                    ExplicitlySelectedTab = e.Tab;
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            // A click that misses every tab gives null and leaves the explicit selection
            // unchanged.
            UltraTab newTab = TabFromPoint(me.Location);

            // need to remember explictly selected tabs (OnSelectedChanged() can!t rememmber since it is triggered automatically when things change.
            // ultra tabs also change selection based on certain operations (i.e. changing the SelectedTab property)
            if (newTab != null)
            {
                ExplicitlySelectedTab = newTab;
            }

            base.OnClick(e);
        }

        // notifies the page of the tab that is being unselected
        protected override void OnSelectedTabChanging(SelectedTabChangingEventArgs e)
        {
            base.OnSelectedTabChanging(e);

            // During Changing, SelectedTab is still the outgoing tab.
            UltraTab tab = SelectedTab;
            if (tab == null || (tab.TabPage == null))
            {
                return;
            }

            StepSettingsTabPageCtrlBase pageControl = (StepSettingsTabPageCtrlBase)tab.TabPage;
            pageControl.OnTabPageUnSelected();
        }

       


        private void TabPageControl_Enter(object sender, System.EventArgs e)
        {
            UltraTabPageControl tabPageControl = sender as UltraTabPageControl;
            // Moving focus into a page also counts as an explicit choice of its tab.
            ExplicitlySelectedTab = tabPageControl.Tab;
        }
        
    }
}
