/*
 * Shows settings tabs for the steps currently picked in the sequence editor: a properties tab, a
 * module tab and the step-type tabs that StepTypeTabPageManager adds. Each change from
 * SelectionStateManager runs one refresh cycle: BeginRefresh suspends selection events and
 * tab-control updates, the three tab sources are notified, then EndRefresh undoes these in reverse
 * order and may choose a tab. Closed and visible state come from the hosting dock pane, and a
 * closed control skips the child refreshes. The control also turns navigation requests into tab
 * and panel focus, builds the pane caption from step names, and forwards help lookups to the
 * selected tab's panel. TSControlData gives the tab pages live access to the engine, the main form
 * and the selection, and StepSettingsLayout bundles the saved layouts of two tabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinDock;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using ControlLocation = NationalInstruments.TestStand.SeqEdit.Support.ControlLocation;
using LocationSpec = NationalInstruments.TestStand.SeqEdit.Support.LocationSpec;
using IPropertySource = NationalInstruments.TestStand.SeqEdit.Support.IPropertySource;
using StepCollection = NationalInstruments.TestStand.SeqEdit.Support.StepCollection;
using ITestStandControlData = NationalInstruments.TestStand.SeqEdit.Support.ITestStandControlData;
using StepTypeSettingsPanel = NationalInstruments.TestStand.SeqEdit.Support.StepTypeSettingsPanel;
using ISupportsGotoChild = NationalInstruments.TestStand.SeqEdit.Support.ISupportsGotoChild;
using IHelpSupport = NationalInstruments.TestStand.TSUtils.IHelpSupport;
using ICommittingControl = NationalInstruments.TestStand.SeqEdit.Support.ICommittingControl;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public class StepSettingsCtrl : MainFormDockedCtrlBase, ISupportsGotoChild, IHelpSupport
	{
        /// <summary>
        /// Needs a live SelectionStateManager, whose StepSelectionChanged event drives every later
        /// refresh of this control.
        /// </summary>
        public StepSettingsCtrl(SelectionStateManager selectionStateManager)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // One TSControlData instance goes to the properties tab, the module tab and the
            // step-type manager, so all of them read the selection through this control's
            // SelectedSteps.
            TSControlData controlData = new TSControlData(this);
            mTranslator = new StepSettingsCtrlTranslator();
            mSelectionStateManager = selectionStateManager;
            mSelectionStateManager.StepSelectionChanged += new EventHandler(SelectionStateManager_StepSelectionChanged);
            mPropertiesTabPageControl.Initialize(mTranslator, controlData);
            mModuleTabPageControl.Initialize(mTranslator, controlData);
            mStepTypeTabPageManager = new StepTypeTabPageManager(
                mSettingsTabControl, mTranslator, controlData);
            // The designer gives the label a resource key as its text, and the translator replaces
            // it here.
            mNoStepsSelectedLabel.Translate(mTranslator);
        }

        /// <summary>
        /// The designer code makes the module tab the explicitly selected tab, so this method must
        /// run after construction to clear that. While ExplicitlySelectedTab stays null,
        /// SelectTabIfNecessary falls back to ChooseTabToSelect.
        /// </summary>
        public void Initialize()
        {
            // We don't have an explicitly selected tab by default.
            mSettingsTabControl.ExplicitlySelectedTab = null;
            mSettingsTabControl.DrawFilter = new RemoveFocusRectangleDrawFilter();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Only the designer container is released here, and the base class then handles the
			// rest of the disposal.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
        }
             
        /// <summary>
        /// Delegates to the module tab page, which tracks whether the current selection has a
        /// module panel.
        /// </summary>
        public bool SelectedStepsHasModulePanel
        {
            get
            {
                return mModuleTabPageControl.SelectedStepsHaveModulePanel;
            }
        }
        
        public int SelectedStepsModulePanelIcon
        {
            get
            {
                return mModuleTabPageControl.SelectedStepsModulePanelImageIndex;
            }
        }

        /// <summary>
        /// Only selects the module tab. GotoLocation calls ShowPane itself after this.
        /// </summary>
        public void GotoModulePanel()
        {
            mModuleTabPageControl.Tab.Selected = true;
        }

        /// <summary>
        /// Walks the tabs in order and returns the settings panel of the first StepTypeTabPageCtrl
        /// whose panel is a T, or null if no tab matches. Pages of other types are skipped.
        /// </summary>
        internal T GetStepTypeSettingsPanel<T>() where T : StepTypeSettingsPanel
        {
            foreach (UltraTab tab in mSettingsTabControl.Tabs)
            {
                StepTypeTabPageCtrl stepTypeTabPage = tab.TabPage as StepTypeTabPageCtrl;
                if (stepTypeTabPage != null)
                {
                    if (stepTypeTabPage.SettingsPanel is T)
                    {
                        return (T)stepTypeTabPage.SettingsPanel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tab order, index meaning and content all come from StepTypeTabPageManager, and the next
        /// two methods use the same indices.
        /// </summary>
        public List<StepTypeTabInformation> GetStepTypeTabs()
        {
            return mStepTypeTabPageManager.GetTabs();
        }

        public void GotoStepTypeTab(int index)
        {
            mStepTypeTabPageManager.SelectTab(index);
        }

        public List<EditSubstepInformation> GetEditSubsteps()
        {
            return mStepTypeTabPageManager.GetEditSubsteps();
        }

        public void ExecuteEditSubstep(int index)
        {
            mStepTypeTabPageManager.ExecuteEditSubstep(index);
        }

        /// <summary>
        /// Only the module and properties tabs have layouts, so step-type tabs are not part of a
        /// StepSettingsLayout.
        /// </summary>
        public StepSettingsLayout GetDefaultLayout()
        {
            return new StepSettingsLayout(
                mModuleTabPageControl.GetDefaultLayout(),
                mPropertiesTabPageControl.GetDefaultLayout());
        }

        public StepSettingsLayout GetLayout ()
        {
            return new StepSettingsLayout(
                mModuleTabPageControl.GetLayout(),
                mPropertiesTabPageControl.GetLayout());
        }

        /// <summary>
        /// Applies the properties layout first and then the module layout.
        /// </summary>
        public void SetLayout (StepSettingsLayout layout)
        {
            mPropertiesTabPageControl.SetLayout(layout.mStepPropertyLayout);
            mModuleTabPageControl.SetLayout(layout.mStepModuleLayout);
        }

        /// <summary>
        /// Each setter calls its change handler only if its value changes, and the caption is
        /// updated once after both are set.
        /// </summary>
        private void SetIsClosedAndIsVisibleToUser(bool isClosed, bool isVisibleToUser)
        {
            IsClosed = isClosed;
            IsVisibleToUser = isVisibleToUser;
            UpdatePaneCaption();
        }

        /// <summary>
        /// Any set to a new value runs OnIsClosedChanged, which refreshes the children and then
        /// passes the value on to them.
        /// </summary>
        protected bool IsClosed
        {
            get { return mIsClosed; }
            private set 
            {
                if (mIsClosed != value)
                {
                    mIsClosed = value;
                    OnIsClosedChanged();
                }
            }
        }

        /// <summary>
        /// Only the page of the currently selected tab is told about the change.
        /// </summary>
        public bool IsVisibleToUser
        {
            get { return mIsVisibleToUser; }
            private set
            {
                if (value != mIsVisibleToUser)
                {
                    mIsVisibleToUser = value;
                    OnIsVisibleToUserChanged();
                }
            }
        }

        private void OnIsVisibleToUserChanged()
        {
            UltraTab selectedTab = mSettingsTabControl.SelectedTab;
            if (selectedTab != null)
            {
                // The direct cast requires the selected tab's page to derive from
                // StepSettingsTabPageCtrlBase, or it throws.
                StepSettingsTabPageCtrlBase stepSettingsTabPage = (StepSettingsTabPageCtrlBase) selectedTab.TabPage;
                stepSettingsTabPage.IsVisibleToUser = this.IsVisibleToUser;
            }
        }

        /// <summary>
        /// The refresh runs with the new IsClosed already stored, so when closing it does nothing.
        /// When reopening, the children refresh before they receive IsClosed false. The caption is
        /// left to SetIsClosedAndIsVisibleToUser.
        /// </summary>
        private void OnIsClosedChanged()
        {
            RefreshContents(false);
            mModuleTabPageControl.IsClosed = IsClosed;
            mStepTypeTabPageManager.IsClosed = IsClosed;
            mPropertiesTabPageControl.IsClosed = IsClosed;
        }

		#region Designer-generated code

		/// <summary>
		/// Starts the module tab hidden, and both the no-steps panel and the tab control fill the
		/// control, so z-order alone decides which one shows. The tab texts are resource keys.
		/// </summary>
		private void InitializeComponent()
		{
            UltraTab ultraTab1 = new UltraTab();
            UltraTab ultraTab6 = new UltraTab();
            this.mModuleTabPageControl = new SeqEdit.StepModuleTabPageCtrl();
            this.mPropertiesTabPageControl = new SeqEdit.StepPropertiesTabPageCtrl();
            this.mNoStepsSelectedLabel = new global::NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mUltraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.mSettingsTabControl = new StepSettingsTabCtrl();
            this.mNoStepsPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.mSettingsTabControl)).BeginInit();
            this.mSettingsTabControl.SuspendLayout();
            this.mNoStepsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mModuleTabPageControl
            // 
            this.mModuleTabPageControl.IsClosed = false;
            this.mModuleTabPageControl.IsVisibleToUser = false;
            this.mModuleTabPageControl.Location = new System.Drawing.Point(-10000, -10000);
            this.mModuleTabPageControl.Name = "mModuleTabPageControl";
            this.mModuleTabPageControl.SettingsPanel = null;
            this.mModuleTabPageControl.Size = new System.Drawing.Size(382, 148);
            // 
            // mPropertiesTabPageControl
            // 
            this.mPropertiesTabPageControl.IsClosed = false;
            this.mPropertiesTabPageControl.IsVisibleToUser = false;
            this.mPropertiesTabPageControl.Location = new System.Drawing.Point(1, 23);
            this.mPropertiesTabPageControl.Name = "mPropertiesTabPageControl";
            this.mPropertiesTabPageControl.SettingsPanel = null;
            this.mPropertiesTabPageControl.Size = new System.Drawing.Size(382, 148);
            // 
            // mNoStepsSelectedLabel
            // 
            this.mNoStepsSelectedLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mNoStepsSelectedLabel.Location = new System.Drawing.Point(115, 81);
            this.mNoStepsSelectedLabel.Name = "mNoStepsSelectedLabel";
            this.mNoStepsSelectedLabel.Size = new System.Drawing.Size(156, 13);
            this.mNoStepsSelectedLabel.TabIndex = 2;
            this.mNoStepsSelectedLabel.Text = "NO_STEPS_SELECTED_MSG";
            // 
            // mUltraTabSharedControlsPage1
            // 
            this.mUltraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.mUltraTabSharedControlsPage1.Name = "mUltraTabSharedControlsPage1";
            this.mUltraTabSharedControlsPage1.Size = new System.Drawing.Size(382, 148);
            // 
            // mSettingsTabControl
            // 
            this.mSettingsTabControl.Controls.Add(this.mUltraTabSharedControlsPage1);
            this.mSettingsTabControl.Controls.Add(this.mPropertiesTabPageControl);
            this.mSettingsTabControl.Controls.Add(this.mModuleTabPageControl);
            this.mSettingsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSettingsTabControl.TabPadding = new System.Drawing.Size(5, 3);
            this.mSettingsTabControl.Appearance.FontData.Name = this.Font.Name;
            this.mSettingsTabControl.Appearance.FontData.SizeInPoints = this.Font.SizeInPoints;
            ultraTab1.TabPage = this.mModuleTabPageControl;
            ultraTab1.Text = "MODULE_TAB";
            ultraTab1.Visible = false;
            this.mSettingsTabControl.ExplicitlySelectedTab = ultraTab1;
            this.mSettingsTabControl.Location = new System.Drawing.Point(0, 0);
            this.mSettingsTabControl.Name = "mSettingsTabControl";
            this.mSettingsTabControl.SharedControlsPage = this.mUltraTabSharedControlsPage1;
            this.mSettingsTabControl.Size = new System.Drawing.Size(386, 174);
            this.mSettingsTabControl.TabIndex = 0;
            ultraTab6.TabPage = this.mPropertiesTabPageControl;
            ultraTab6.Text = "PROPERTIES_TAB";
            this.mSettingsTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab6});
            // 
            // mNoStepsPanel
            // 
            this.mNoStepsPanel.Controls.Add(this.mNoStepsSelectedLabel);
            this.mNoStepsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNoStepsPanel.Location = new System.Drawing.Point(0, 0);
            this.mNoStepsPanel.Name = "mNoStepsPanel";
            this.mNoStepsPanel.Size = new System.Drawing.Size(386, 174);
            this.mNoStepsPanel.TabIndex = 3;
            this.mNoStepsPanel.Click += new System.EventHandler(this.mNoStepsPanel_Click);
            // 
            // StepSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.Controls.Add(this.mNoStepsPanel);
            this.Controls.Add(this.mSettingsTabControl);
            this.Name = "StepSettingsCtrl";
            this.Size = new System.Drawing.Size(386, 174);
            ((System.ComponentModel.ISupportInitialize)(this.mSettingsTabControl)).EndInit();
            this.mSettingsTabControl.ResumeLayout(false);
            this.mNoStepsPanel.ResumeLayout(false);
            this.mNoStepsPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        #region public members/properties

        /// <summary>
        /// Looked up from the static accessor on every use rather than stored.
        /// </summary>
        public MainForm MainForm
        {
            get
            {
                return MainForm.GetMainForm();
            }
        }

        /// <summary>
        /// The selection as held by the selection manager. The caption, visibility, help and
        /// TSControlData all read it live.
        /// </summary>
        public StepCollection SelectedSteps
        {
            get
            {
                return mSelectionStateManager.SelectedSteps;
            }
        }
        
        /// <summary>
        /// The public form always updates the caption, even when the control is closed.
        /// </summary>
        public void RefreshContents()
        {
            RefreshContents(true);
        }
                
        /// <summary>
        /// Child tabs are refreshed only while open, but the caption update is independent of
        /// IsClosed.
        /// </summary>
        private void RefreshContents(bool updatePaneCaption)
        {
            if (!IsClosed)
            {
                BeginRefresh();
                mPropertiesTabPageControl.RefreshContents();
                mModuleTabPageControl.RefreshContents();
                mStepTypeTabPageManager.RefreshContents();
                EndRefresh(false);
            }
            
            if (updatePaneCaption)
            {
                UpdatePaneCaption();
            }
        }

        /// <summary>
        /// Does nothing at all when not visible to the user, including leaving the caption
        /// unchanged.
        /// </summary>
        public void RefreshAppearance()
        {
            if (IsVisibleToUser)
            {
                BeginRefresh();
                mPropertiesTabPageControl.RefreshAppearance();
                mModuleTabPageControl.RefreshAppearance();
                mStepTypeTabPageManager.RefreshAppearance();
                EndRefresh(false);
                UpdatePaneCaption();
            }
        }

        #endregion

        #region private members and properties
        
        private void OnStepSelectionChanged()
        {
            // The palette-drag flag is read and cleared before anything else, so it applies to
            // exactly one selection change, even when the control is closed.
            bool draggingStepsFromInsertionPalette = mDraggingStepsFromInsertionPalette;
            mDraggingStepsFromInsertionPalette = false;
            if (!IsClosed)
            {
                // The caption is updated before ComputeClosedAndVisibleProperties, and that method
                // updates it again through SetIsClosedAndIsVisibleToUser.
                UpdatePaneCaption();
                BeginRefresh();
                ComputeClosedAndVisibleProperties();
                mPropertiesTabPageControl.NotifySelectedStepsChanged();
                mModuleTabPageControl.NotifySelectedStepsChanged();
                mStepTypeTabPageManager.NotifySelectedStepsChanged();
                // After a drag from the insertion palette, EndRefresh skips its usual tab choice
                // and InternalNotifyOfInsertStep picks the tab instead, once the refresh has
                // finished.
                EndRefresh(!draggingStepsFromInsertionPalette);
                if (draggingStepsFromInsertionPalette)
                {
                    InternalNotifyOfInsertStep();
                }
            }
        }
                
        /// <summary>
        /// Selection events are suspended first so that changes made during the refresh do not
        /// start another cycle. The no-steps panel is raised before tab-control updates are
        /// suspended, as UpdateVisibility explains.
        /// </summary>
        private void BeginRefresh()
        {
            mSelectionStateManager.SuspendSelectionChangedEvents();
            UpdateVisibility(UpdateVisibilityOption.BeforeRefresh);
            mSettingsTabControl.BeginUpdate();
            mSettingsTabControl.BeginRefresh();
        }

        /// <summary>
        /// Undoes BeginRefresh in reverse order. The tab is chosen after the children have set tab
        /// visibility but before the tab control repaints, and selection events resume last.
        /// </summary>
        private void EndRefresh(bool selectTab)
        {
            mSettingsTabControl.EndRefresh();
            if (selectTab)
            {
                SelectTabIfNecessary();
            }
            mSettingsTabControl.EndUpdate(true);
            UpdateVisibility(UpdateVisibilityOption.AfterRefresh);
            mSelectionStateManager.ResumeSelectionChangedEvents();
        }

        private void UpdateVisibility(UpdateVisibilityOption option)
        {
            // A closed control counts as having no steps even when steps are selected.
            bool hasSteps = !IsClosed && (SelectedSteps.Count > 0);
            // Each phase only brings one side forward. For example, going from two steps to none
            // raises the panel before the refresh, and the after-refresh phase does nothing. Going
            // from none to some raises the tab control only after the refresh.
            if (option == UpdateVisibilityOption.BeforeRefresh && !hasSteps)
            {
                // The tab control gets screwed up if we set its visible state
                // when its parent's updates are suspended.
                mNoStepsPanel.BringToFront();
            }
            else if (option == UpdateVisibilityOption.AfterRefresh && hasSteps)
            {
                // The tab control gets screwed up if we set its visible state
                // when its parent's updates are suspended.
                mSettingsTabControl.BringToFront();
            }
        }

        /// <summary>
        /// A step with an empty name is shown as translated placeholder text.
        /// </summary>
        private string GetStepDisplayName(Step step)
        {
            if (step.Name.Length > 0)
            {
                return step.Name;
            }
            else
            {
                return mTranslator.Translate("EMPTY_STEP_NAME_TEXT", "STEP_SETTINGS");
            }
        }
        
        /// <summary>
        /// Lists the first five names, then adds ", ..., " and the last name if there are more than
        /// five. With seven steps A to G the list is "A, B, C, D, E, ..., G". With exactly five
        /// there is no ellipsis, and with six it is "A, B, C, D, E, ..., F".
        /// </summary>
        public void UpdatePaneCaption()
        {
            string defaultCaption = mTranslator.Translate("CAPTION", "STEP_SETTINGS");
            string stepNamesCaption;

            int stepCount = SelectedSteps.Count;
            if (!IsClosed && stepCount > 0)
            {
                stepNamesCaption = mTranslator.Translate("CAPTION_WITH_STEPNAMES", "STEP_SETTINGS");
                string stepNames = this.GetStepDisplayName(SelectedSteps[0]);
                for (int index = 1; index < 5 && index < stepCount; index++)
                {
                    string stepName = GetStepDisplayName(SelectedSteps[index]);
                    stepNames = stepNames + ", " + stepName;
                }
                if (stepCount > 5)
                {
                    stepNames += ", ..., ";
                    stepNames += GetStepDisplayName(SelectedSteps[stepCount - 1]);
                }
                
                // The list goes into the "%1" placeholder of the translated template. The tab text
                // always keeps the plain default caption.
                stepNamesCaption = stepNamesCaption.Replace("%1", stepNames);
            }
            else
            {
                stepNamesCaption = defaultCaption;
            }
            
            // When there is no pane, the caption is computed but not applied.
            DockableControlPane pane = this.MainForm.StepSettingsPane;
            if (pane != null)
            {
                pane.Text = stepNamesCaption;
                pane.TextTab = defaultCaption;
            }
        }

        /// <summary>
        /// Unlike SelectTabIfNecessary, this ignores the explicitly selected tab.
        /// </summary>
        private void SelectTabAfterInsertingStep()
        {
            // Choose which tab to make visible.
            if (!IsClosed)
            {
                UltraTab tab = ChooseTabToSelect();
                mSettingsTabControl.SelectedTab = tab;
            }
        }

        /// <summary>
        /// While a palette drag is in progress, the tab choice waits until the next selection
        /// change, where OnStepSelectionChanged runs it. Otherwise it happens now.
        /// </summary>
        public void NotifyOfInsertStep()
        {
            mDraggingStepsFromInsertionPalette = this.MainForm.stepInsertPaneCtrl.mStepInsertCtrl.IsDragging;
            if (!mDraggingStepsFromInsertionPalette)
            {
                InternalNotifyOfInsertStep();
            }
        }

        private void InternalNotifyOfInsertStep()
        {
            SelectTabAfterInsertingStep();
            mModuleTabPageControl.NotifyOfInsertStep();
        }

        /// <summary>
        /// Picks the first step-type tab if it is visible, then the module tab if it is visible,
        /// and otherwise the properties tab. When the first selected step's type is named
        /// "PassFailTest", the step-type tab is skipped. Only the first step is checked.
        /// </summary>
        private UltraTab ChooseTabToSelect()
        {
            UltraTab tab = null;
            UltraTab stepTypeTab = mStepTypeTabPageManager.FirstStepTypeTab;
            UltraTab moduleTab = mModuleTabPageControl.Tab;
            UltraTab propertiesTab = mPropertiesTabPageControl.Tab;

            if (SelectedSteps.Count > 0 && SelectedSteps[0].StepType.Name == "PassFailTest")
                stepTypeTab = null;

            if ((stepTypeTab != null) && stepTypeTab.Visible)
                tab = stepTypeTab;
            else if (moduleTab.Visible)
                tab = moduleTab;
            else
                tab = propertiesTab;

            return tab;
        }

        private void SelectTabIfNecessary()
        {
            // Does nothing when the current tab already is the explicit one, including when both
            // are null. While the explicit tab is null, every refresh that selects a tab chooses
            // it again.
            if (mSettingsTabControl.SelectedTab != mSettingsTabControl.ExplicitlySelectedTab)
            {
                UltraTab tab = null;
                // An explicit tab that the new selection has hidden, such as the module tab for a
                // step without a module, falls back to the computed choice.
                if (mSettingsTabControl.ExplicitlySelectedTab != null && mSettingsTabControl.ExplicitlySelectedTab.Visible)
                {
                    tab = mSettingsTabControl.ExplicitlySelectedTab;
                }
                else
                {
                    tab = ChooseTabToSelect();
                }
                mSettingsTabControl.SelectedTab = tab;
            }
        }

        private void SelectionStateManager_StepSelectionChanged(object sender,EventArgs e)
        {
            OnStepSelectionChanged();
        }

        /// <summary>
        /// Works out closed and visible from the dock pane's state and applies both at the end.
        /// </summary>
        private void ComputeClosedAndVisibleProperties()
        {
            bool visible = false;

            DockableControlPane myPane = DockableControlPane;
            // With no pane at all, the control counts as open but not visible. An existing pane
            // starts as closed and is reopened only if its Closed flag is false.
            bool closed = (myPane != null);
            if ((myPane != null) && !myPane.Closed)
            {
                closed = false;
                // A pinned pane that is not flown out is visible only when shown, and inside a tab
                // group only when it is the selected tab. An unpinned or flown-out pane is visible
                // exactly when IsFlownOut is true.
                if (myPane.Pinned && !IsFlownOut)
                {
                    if (myPane.IsVisible)
                    {
                        if (myPane.Parent.ChildPaneStyle == ChildPaneStyle.TabGroup)
                        {
                            visible = myPane.IsSelectedTab;
                        }
                        else
                        {
                            visible = true;
                        }
                    }
                }
                else
                {
                    visible = IsFlownOut;
                }
            }
            
            // Visibility also needs at least one selected step.
            SetIsClosedAndIsVisibleToUser(closed, visible && (SelectedSteps.Count > 0));
        }

	    /// <summary>
	    /// Set while NotifyOfPossibleActivationChange is running, so that a nested call to it
	    /// returns at once.
	    /// </summary>
	    private bool mInNotifyOfPossibleActivationChange;
        /// <summary>
        /// Make sure that the visible and closed properties of this control are up-to-date. This
        /// may be required, for example, after closing a hidden pin-down pane, because we don't
        /// receive an OnDockablePanePinnedChanged callback for this case.
        /// </summary>
        public void NotifyOfPossibleActivationChange()
        {
            if (mInNotifyOfPossibleActivationChange)
                return;

            // The finally block clears the guard even when the computation throws, so later calls
            // still run.
            mInNotifyOfPossibleActivationChange = true;
            try
            {
                ComputeClosedAndVisibleProperties();
            }
            finally
            {
                mInNotifyOfPossibleActivationChange = false;
            }
        }

        /// <summary>
        /// If there is an active control which implements ICommittingControl, return it; otherwise return null.
        /// </summary>
        /// <returns>The active control.</returns>
        private ICommittingControl GetActiveCommittingControl()
        {
            // Searches this control's own chain of active controls first.
            ICommittingControl activeControl = RecursiveFindActiveCommittingControl(this.ActiveControl);

            // RecursiveFindActiveCommittingControl can't traverse into secondary forms/dialogs, so we must
            // check those separately here.
            if (activeControl == null)
            {
                // Checks the active controls of the main form's owned forms in order and stops at
                // the first match.
                foreach (Form openForm in this.MainForm.OwnedForms)
                {
                    activeControl = RecursiveFindActiveCommittingControl(openForm.ActiveControl);
                    if (activeControl != null)
                        break;
                }
            }

            return activeControl;
        }

        /// <summary>
        /// Follows the ActiveControl chain down through containers until it reaches a committing
        /// control, which counts only if it has focus. A committing control without focus ends the
        /// search with null and its children are not searched. Null input gives null.
        /// </summary>
        private ICommittingControl RecursiveFindActiveCommittingControl(Control activeControl)
        {
            ICommittingControl result = activeControl as ICommittingControl;
            if (result != null)
            {
                Control ctrl = result as Control;
                if (!ctrl.Focused)
                    result = null;
            }
            else
            {
                IContainerControl container = activeControl as IContainerControl;
                if (container != null)
                {
                    result = RecursiveFindActiveCommittingControl(container.ActiveControl);
                }
            }

            return result;
        }

        /// <summary>
        /// Commits modifications to the active control.
        /// </summary>
        /// <returns>true if the commit operation succeeded; otherwise false.</returns>
        public bool CommitValues()
        {
            ICommittingControl activeCommittingControl = GetActiveCommittingControl();
            // With nothing to commit, the commit counts as a success.
            if (activeCommittingControl == null)
                return true;
            return activeCommittingControl.CommitIfModified();
        }

        /// <summary>
        /// First tries to focus an exact control location. That is either the ControlLocation
        /// carried in UserData, or, for the StepSettings, Delegate and Unknown sites, a spec found
        /// by searching the tabs. If that fails, it falls back to whole tabs or panels. Reads
        /// locations[0] without a check, so at least one location is required.
        /// </summary>
        public bool GotoLocation(string relativeLookupString, Locations locations, out StepSettingsLocationTypes locationType)
		{
            bool locationFound = false;
            locationType = StepSettingsLocationTypes.None;
			bool canHandleSubstitutedLocations = locations.UserData is ControlLocation;
			bool canHandleUnsubstitutedLocations = canHandleSubstitutedLocations ||
                (locations.ApplicationSite == ApplicationSites.StepSettings) ||
                (locations.ApplicationSite == ApplicationSites.Delegate) ||
                (locations.ApplicationSite == ApplicationSites.Unknown);

            if (canHandleUnsubstitutedLocations)
			{
				ControlLocation controlLoc = null;
                int selStart = 0;
                // Selection defaults that are used unless the first location supplies its own
                // values.
                int selLength = -1;
                if (canHandleSubstitutedLocations)
				{
					// Because we create our ControlLocation objects such that we know exactly what the
					// control is (i.e., we include the control in the LocationSpec object), we don't bother
					// to translate TestStand settings panel locations into our ControlLocation objects.

					controlLoc = (ControlLocation) locations.UserData;
				}
				else 
				{
                    // When we build a location for one of our controls, we always create a
                    // ControlLocation object. We check whether user data is one of these
                    // object before other special casing.
                    selStart = locations[0].SelStart;
                    // Only the first location's element and selection are used.
                    selLength = locations[0].SelLength;

                    // From the string, find the instance of the settings panel that should be searched.
                    LocationSpec location = FindLocation(relativeLookupString, locations[0].Element, out locationType);

                    // A Name or Value lookup that finds nothing is retried as an Attributes
                    // lookup, and the selection is reset because it applied to the original
                    // element.
                    if (location == null)
                    {
                        PropertyObjectElements element = locations[0].Element;
                        if (element == PropertyObjectElements.Name || element == PropertyObjectElements.Value)
                        {
                            location = FindLocation(relativeLookupString, PropertyObjectElements.Attributes, out locationType);
                            selStart = 0;
                            selLength = -1;
                        }
                    }

                    if (location != null)
						controlLoc = new StepSettingsControlLocation(location);
				}

				if (controlLoc != null)
				{
					controlLoc.CanDisplayDialog = locations.CanDisplayDialog;
					// The result of FocusControl decides whether the fallback below runs.
					locationFound = controlLoc.FocusControl(selStart, selLength, relativeLookupString);
				}
			}

			if (!locationFound)
            {
				bool lookingForModulePanel = (relativeLookupString.Length == 0);
				bool lookingForNonModulePanel = (locations[0].AttributesPath == relativeLookupString);
                bool lookingForModulePrefixString = MiscUtil.StringEqualsIgnoreCase(relativeLookupString, "TS.SData");
				// For an empty lookup string, only PropertyBrowser requests qualify. For any other
				// string, PropertyBrowser, StepSettings and Delegate requests qualify. In both
				// cases the first location must be of kind Property.
				bool lookingForCustomPropertiesPanel = (locations[0].Kind == LocationKinds.Property) &&
					(lookingForModulePanel ? (locations.ApplicationSite == ApplicationSites.PropertyBrowser) :
					(locations.ApplicationSite == ApplicationSites.PropertyBrowser)
					|| (locations.ApplicationSite == ApplicationSites.StepSettings) 
					|| (locations.ApplicationSite == ApplicationSites.Delegate));

                // The properties tab is chosen when the lookup equals the first location's
                // AttributesPath, or when an empty lookup comes from a Delegate site.
                bool gotoNonModulePanel = lookingForNonModulePanel ||
                    ((lookingForModulePanel && (locations.ApplicationSite == ApplicationSites.Delegate)));

                // Matches "TS.SData" ignoring case, and only when the selection has modules and
                // the request comes from StepSettings or Delegate.
                bool gotoModulePanel = lookingForModulePrefixString && (SelectedSteps.Modules != null) &&
                    ((locations.ApplicationSite == ApplicationSites.StepSettings) || (locations.ApplicationSite == ApplicationSites.Delegate));

                // Checked in order: module panel, then general properties, then custom properties.
                // The first match wins.
                if (gotoModulePanel)
                {
                    GotoModulePanel();
                    ShowPane();
                    locationFound = true;
                    locationType = StepSettingsLocationTypes.ModuleTab;
                }
                else if (gotoNonModulePanel)
                {
                    mPropertiesTabPageControl.Tab.Selected = true;
                    mPropertiesTabPageControl.SelectGeneralPropertiesPanel();
                    ShowPane();
                    locationFound = true;
                    locationType = StepSettingsLocationTypes.PropertiesTab;
                }
                else if (lookingForCustomPropertiesPanel)
                {
					// The location is reported as found even if the custom panel is missing or
					// does not hold it.
					GotoPropertyBrowserVariablesViewLocation(locations);
 					locationFound = true;
                    locationType = StepSettingsLocationTypes.PropertiesTab;
               }
            }

			return locationFound;
		}
		
		/// <summary>
		/// Searches the step-type tabs, then the module tab, then the properties tab. The first
		/// match sets the location type, and None with a null result means no tab matched.
		/// </summary>
		private LocationSpec FindLocation(string lookupString, PropertyObjectElements element, out StepSettingsLocationTypes locationType)
		{
            locationType = StepSettingsLocationTypes.None;
			LocationSpec location = mStepTypeTabPageManager.FindLocation(lookupString, element);
			if (location != null)
            {
                locationType = StepSettingsLocationTypes.StepTypeTab;
				return location;
            }

			location = mModuleTabPageControl.FindLocation(lookupString, element);
			if (location != null)
            {
                locationType = StepSettingsLocationTypes.ModuleTab;
				return location;
            }
			location = mPropertiesTabPageControl.FindLocation(lookupString, element);
			if (location != null)
            {
                locationType = StepSettingsLocationTypes.PropertiesTab;
				return location;
            }

            return null;
        }

        /// <summary>
        /// Since None is the last member, the enum's default value 0 is PropertiesTab. GotoLocation
        /// and FindLocation therefore set None explicitly at the start.
        /// </summary>
        public enum StepSettingsLocationTypes
        {
            PropertiesTab,
            ModuleTab,
            StepTypeTab,
            None
        };

        /// <summary>
        /// The pane is shown and the custom properties panel is selected before the null check, so
        /// the tab changes even when the panel is missing.
        /// </summary>
        private void GotoPropertyBrowserVariablesViewLocation(Locations locations)
        {
			ShowPane();
            mPropertiesTabPageControl.Tab.Selected = true;
            mPropertiesTabPageControl.SelectCustomPropertiesPanel();
            // Focus is given before navigating, so the panel can place its own selection.
            // Navigation happens only if the panel reports that it holds the location.
            // The panel is null when its creation failed.
            if (mPropertiesTabPageControl.CustomPropertiesPanel == null)
                return;
            mPropertiesTabPageControl.CustomPropertiesPanel.Focus();
            if (mPropertiesTabPageControl.CustomPropertiesPanel.HasLocation(locations))
                mPropertiesTabPageControl.CustomPropertiesPanel.GotoLocation(locations);
        }
		#endregion

		#region ISupportsGotoChild Members

		/// <summary>
		/// This control never reports a child location.
		/// </summary>
		public object GetChildLocation(Stack childControls)
		{
			return null;
		}

		/// <summary>
		/// Only brings the pane into view. It returns no component and leaves both selection
		/// arguments unchanged.
		/// </summary>
		public Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
		{
			ShowPane();
			return null;
		}

		#endregion

		#region IHelpSupport Members

        /// <summary>
        /// Each help property runs the full lookup again, so both reflect the tab selected at the
        /// time they are read.
        /// </summary>
        public string HelpFilePath
        {
            get
            {
                string helpFilePath;
                int helpId;
                GetHelpInfoImpl(out helpFilePath, out helpId);
                return helpFilePath;
            }
        }

        public int HelpID
        {
            get
            {
                string helpFilePath;
                int helpId;
                GetHelpInfoImpl(out helpFilePath, out helpId);
                return helpId;
            }
        }

        /// <summary>
        /// Keeps the default ID when the control is closed, when there are no steps or no selected
        /// tab, or when the page has no settings panel. A panel without IHelpSupport, or a page
        /// that is not StepSettingsTabPageCtrlBase, gives an empty path and ID 0.
        /// </summary>
        private void GetHelpInfoImpl(out string helpFilePath, out int helpId)
        {
            helpFilePath = string.Empty;
            helpId = 9400;
            bool hasSteps = !IsClosed && (SelectedSteps.Count > 0);
            if (hasSteps)
            {
                UltraTab tab = mSettingsTabControl.SelectedTab;
                if (tab != null)
                {
                    StepSettingsTabPageCtrlBase steppanel = tab.TabPage as StepSettingsTabPageCtrlBase;
                    if (steppanel != null)
                    {
                        if (steppanel.SettingsPanel != null)
                        {
                            IHelpSupport helpSupport = steppanel.SettingsPanel as IHelpSupport;
                            if (helpSupport != null)
                            {
                                helpFilePath = helpSupport.HelpFilePath;
                                helpId = helpSupport.HelpID;
                            }
                            else
                            {
                                helpFilePath = string.Empty;
                                helpId = 0;
                            }
                        }
                    }
                    else
                    {
                        helpFilePath = string.Empty;
                        helpId = 0;
                    }
                }
            }
        }
        #endregion

        private bool mIsVisibleToUser;
        private bool mIsClosed;
        private SelectionStateManager mSelectionStateManager;
        private StepTypeTabPageManager mStepTypeTabPageManager;
        private StepPropertiesTabPageCtrl mPropertiesTabPageControl;
        private StepModuleTabPageCtrl mModuleTabPageControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage mUltraTabSharedControlsPage1;
        private StepSettingsTabCtrl mSettingsTabControl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private global::NationalInstruments.TestStand.SeqEdit.Support.TSLabel mNoStepsSelectedLabel;
        private System.Windows.Forms.Panel mNoStepsPanel;

        /// <summary>
        /// The one translator shared with all tab pages and used for captions and labels.
        /// </summary>
        private StepSettingsCtrlTranslator mTranslator;

        /// <summary>
        /// Clicking the empty no-steps area moves focus to this control.
        /// </summary>
        private void mNoStepsPanel_Click(object sender, System.EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Set by NotifyOfInsertStep during a palette drag and cleared by the next
        /// OnStepSelectionChanged.
        /// </summary>
        bool mDraggingStepsFromInsertionPalette;

        /// <summary>
        /// Selects which side UpdateVisibility may bring forward: the no-steps panel before a
        /// refresh, or the tab control after it.
        /// </summary>
        private enum UpdateVisibilityOption
        {
            BeforeRefresh, AfterRefresh
        }
    }

    /// <summary>
    /// Nothing is cached: Engine and ParentForm come from the static accessors on each read, and
    /// PropertySource returns the control's current SelectedSteps.
    /// </summary>
    public class TSControlData : ITestStandControlData
    {
        private StepSettingsCtrl mStepSettingsControl;

        public TSControlData(StepSettingsCtrl stepSettingsControl)
        {
            mStepSettingsControl = stepSettingsControl;
        }

        public StepSettingsCtrl StepSettingsControl
        {
            get
            {
                return mStepSettingsControl;
            }
        }

        public Engine Engine
        {
            get
            {
                return MainForm.GetTSEngine();
            }
        }

        public Form ParentForm
        {
            get
            {
                return MainForm.GetMainForm();
            }
        }

        public IPropertySource PropertySource
        {
            get
            {
                return mStepSettingsControl.SelectedSteps;
            }
        }
    }

    /// <summary>
    /// Always binds to the StepSettingsControl reported by the main form when it is constructed.
    /// </summary>
    public class StepSettingsControlLocation : ControlLocation
	{
		public StepSettingsControlLocation(LocationSpec location) : 
			base(MainForm.GetMainForm().StepSettingsControl, location)
		{
		}
	}

    /// <summary>
    /// Serializable, so a layout from GetLayout can be stored and later passed back to SetLayout.
    /// </summary>
    [Serializable]
    public struct StepSettingsLayout
    {
        public StepModuleTabLayout mStepModuleLayout;
        public StepPropertyLayout mStepPropertyLayout;

        public StepSettingsLayout(
            StepModuleTabLayout stepModuleLayout, 
            StepPropertyLayout stepPropertyLayout)
        {
            mStepModuleLayout = stepModuleLayout;
            mStepPropertyLayout = stepPropertyLayout;
        }
    }
}
