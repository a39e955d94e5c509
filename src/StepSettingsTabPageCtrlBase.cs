/*
 * A tab page that hosts one StepSettingsPanel and keeps that panel's state in step with the page.
 * Initialize stores the translator and control data, then runs the virtual Initialize hook.
 * Assigning SettingsPanel detaches the old panel and adds the new one docked to fill the page with
 * its handles created. It then copies the page's IsClosed and IsVisibleToUser values onto the new
 * panel. The tab control calls OnTabPageSelected and OnTabPageUnSelected to drive IsVisibleToUser.
 * SetVisible goes through the owning StepSettingsTabCtrl, so visibility changes made during a
 * refresh are deferred.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using Infragistics.Win.UltraWinTabControl;
using NationalInstruments.TestStand.SeqEdit.Support;


namespace SeqEdit
{
    // This base class holds a reference to a single StepSettingsPanel that fills the tab page.
    internal class StepSettingsTabPageCtrlBase : UltraTabPageControl, ISupportsGotoChild, ISupportsFindLocation
    {
        /// <summary>
        /// May be null; every member that uses it checks for null first.
        /// </summary>
        private StepSettingsPanel mStepSettingsPanel;       // main panel for this tab
        private TSControlData mControlData;
        private ITranslator mTranslator;

        /// <summary>
        /// Pushed to the panel as IsVisibleToUser; changed by tab selection and unselection.
        /// </summary>
        private bool mIsVisibleToUser = false;
        /// <summary>
        /// Pushed to the panel as the inverse of IsApplicableToSelectedSteps.
        /// </summary>
        private bool mIsClosed = false;

        public StepSettingsTabPageCtrlBase()
        {
        }

        /// <summary>
        /// Must run before SelectedSteps, OnTabPageSelected or the Translator and TSControlData
        /// properties are used, since they read these fields.
        /// </summary>
        public void Initialize(ITranslator translator, TSControlData controlData)
        {
            mTranslator = translator;
            mControlData = controlData;

            Initialize();
        }

        // derived classes can add implementation here to initialize their tab page
        protected virtual void Initialize()
        {}

        /// <summary>
        /// Paints the transparent background while the tab control is updating
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
			// While the owning tab control is updating, a transparent background is painted
			// instead of the normal one.
			if (TabControl.IsUpdating)
			{
                PaintTransparentBackground(e.Graphics, e.ClipRectangle);
				return;
			}

			base.OnPaintBackground(e);
        }

        protected ITranslator Translator
        {
            get { return mTranslator; }
        }

        protected TSControlData TSControlData
        {
            get { return mControlData; }
        }

        public StepCollection SelectedSteps
        {
            // Forwards to the shared step settings control, so every page sees the same selection.
            get { return (TSControlData.StepSettingsControl.SelectedSteps); }
        }

        public void NotifySelectedStepsChanged()
        {
            OnStepSelectionChanged();
        }

        public virtual StepSettingsPanel SettingsPanel
        {
            get 
            { 
                return mStepSettingsPanel;
            }
            
            set
            {
                // Assigning the current panel again does nothing. Assigning null detaches the old
                // panel and leaves the page without one.
                if (value != mStepSettingsPanel)
                {
                    OnPanelRemoved(mStepSettingsPanel);
                    AddSettingsPanel(value);
                    mStepSettingsPanel = value;
                    OnPanelAdded(mStepSettingsPanel);
                }
            }
        }

        protected void AddSettingsPanel(StepSettingsPanel stepSettingsPanel)
        {
            // The Contains check stops a panel from being added twice; null is skipped.
            if (stepSettingsPanel != null && !this.Controls.Contains(stepSettingsPanel))
            {
                // want to dock the panels to fill the entire page
                stepSettingsPanel.Size = Size;
                Controls.Add(stepSettingsPanel);

                stepSettingsPanel.Dock = DockStyle.Fill;
                // It starts at the back and hidden; OnPanelAdded later shows it and brings it to
                // the front.
                stepSettingsPanel.SendToBack();

                // Setting the panel visible and calling CreateControl() makes 
                // it and its children have a valid handle.
                stepSettingsPanel.Visible = true;
                // Briefly shown so CreateControl builds handles for the panel and its children,
                // then hidden again until OnPanelAdded.
                stepSettingsPanel.CreateControl();
                stepSettingsPanel.Visible = false;
            }
        }

        /// <summary>
        /// OnStepSelectionChanged() is called whenever the step selection has changed.
        /// </summary>
        protected virtual void OnStepSelectionChanged()
        {
            if (SettingsPanel != null)
            {
                // updates shared checkbox and panel appearance for all sub panels
                SettingsPanel.NotifySelectedStepsChanged();
            }
        }

        public void RefreshAppearance()
        {
            // only refresh the page when its tab is selected
            if (Tab.Selected)
            {
                // RefreshContents has no such check, so contents refresh on unselected pages too.
                RefreshPageAppearance();
            }
        }

        public virtual void RefreshContents()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.RefreshContents();
            }
        }

        public bool IsVisibleToUser
        {
            get { return mIsVisibleToUser; }
            set
            {
                // Setting the same value again does not call OnIsVisibleToUserChanged.
                if (mIsVisibleToUser == value)
                {
                    return;
                }

                mIsVisibleToUser = value;

                OnIsVisibleToUserChanged();
            }
        }

        public bool IsClosed
        {
            get { return mIsClosed; }
            set
            {
                if (mIsClosed == value)
                {
                    // Setting the same value again does not call OnIsClosedChanged.
                    return;
                }

                mIsClosed = value;

                OnIsClosedChanged();
            }
        }

        private void OnPanelRemoved(StepSettingsPanel panel)
        {
            if (panel != null)
            {
                // A removed panel is marked not applicable and not visible to the user, so it no
                // longer acts on the selection.
                panel.IsApplicableToSelectedSteps = false;
                panel.IsVisibleToUser = false;
                panel.Visible = false;
            }
        }

        private void OnPanelAdded(StepSettingsPanel panel)
        {
            if (panel != null)
            {
                // Example: if the page is closed, the new panel gets IsApplicableToSelectedSteps =
                // false.
                panel.IsApplicableToSelectedSteps = (!IsClosed);
                panel.IsVisibleToUser = IsVisibleToUser;

                panel.Visible = true;
                panel.BringToFront();
            }
        }

        protected virtual void OnIsClosedChanged()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.IsApplicableToSelectedSteps = (!IsClosed);
            }
        }

        protected virtual void OnIsVisibleToUserChanged()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.IsVisibleToUser = IsVisibleToUser;
            }
        }

        public void OnTabPageSelected()
        {
            // The page counts as visible only if the whole step settings control is visible to the
            // user.
            IsVisibleToUser = TSControlData.StepSettingsControl.IsVisibleToUser;
        }

        public void OnTabPageUnSelected()
        {
            // Drops the panel's user visibility through the change-detecting IsVisibleToUser
            // setter.
            IsVisibleToUser = false;
        }

        protected virtual void RefreshPageAppearance()
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.RefreshAppearance();
            }
        }

        // Show or hide this tab. While the StepSettingsTabCtrl is refreshing, the change
        // is deferred until its EndRefresh() method is called.
        public void SetVisible(bool visible)
        {
            // If the page is not hosted in a StepSettingsTabCtrl, the call does nothing.
            StepSettingsTabCtrl parentTabCtrl = TabControl as StepSettingsTabCtrl;
            if (parentTabCtrl != null)
            {
                parentTabCtrl.SetTabVisible(Tab, visible);
            }
        }

        public object GetChildLocation(Stack childControls)
        {
            // Returns null, so the page records no child location of its own.
            return null;
        }

        public Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
        {
            // make this tab the current tab in the UltraTabControl
            Tab.Selected = true;
            // Selecting the tab is the only navigation step; returns null, so no child component
            // is reported.
            return null;
        }

        public LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
        {
            // not all tabs have a SettingsPanel
            if (SettingsPanel != null)
            {
                // The search is delegated to the panel; a page without a panel reports no
                // location.
                return SettingsPanel.FindLocation(lookupString, element);
            }

            return null;
        }
    }
}
