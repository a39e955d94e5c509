/*
 * Supplies the default step-type tab and the tab page control that hosts step-type settings
 * panels. DefaultStepTypeTabInfo creates a DefaultStepTypeSettingsCtrl and uses the step type's
 * menu item name expression as the tab text. StepTypeTabPageCtrl receives a specification through
 * EditPanelSpecification, then builds and initializes the panel from it. On each step selection
 * change it updates the tab image and text and installs the panel.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Infragistics.Win.UltraWinTabControl;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;


namespace SeqEdit
{
	/// <summary>
	/// Implementation of the Default tab page
	/// </summary>
	internal class DefaultStepTypeTabInfo : StepTypeEditPanelTabInfo
	{
        private StepTypeTabPageManager mTabPageManager;

        public DefaultStepTypeTabInfo(StepTypeTabPageManager tabPageManager)
        {
            this.mTabPageManager = tabPageManager;
        }

		#region IStepTypeEditPanelSpecification Members
		public override StepSettingsPanel CreatePanel()
		{
			return new DefaultStepTypeSettingsCtrl();
		}

		/// <summary>
		/// Returns null when the selection has no step type, which makes GetTabText fall back to
		/// other text.
		/// </summary>
		public override string TextExpr
		{
			get
			{
                StepType stepType = mTabPageManager.SelectedSteps.StepType;
                if (stepType == null)
                    return null;
                else
                    return stepType.MenuItemNameExpr;
			}
		}

		#endregion
	}

    internal class StepTypeTabPageCtrl : StepSettingsTabPageCtrlBase
    {
        IStepTypeEditPanelSpecification mTabInfo;
        StepSettingsPanel mStepSettingsPanel;

        public StepTypeTabPageCtrl() : base()
        {
        }

        private System.Drawing.Image GetTabImage()
        {
            System.Drawing.Image image = null;

            // Looks up the tab image by the specification's icon name; with no specification the
            // tab gets no image.
            if (mTabInfo != null)
                image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images[(string)mTabInfo.IconName];
            
            return image;
        }

        /// <summary>
        /// Evaluates the text expression in the edit context, then falls back to the step type name
        /// and then to a translated default. Example: an expression that evaluates to an empty
        /// string shows the step type name.
        /// </summary>
        private string GetTabText()
        {
            string displayString = null;
            try
            {
                if ((mTabInfo != null) && (mTabInfo.TextExpr != null))
                {
                    SequenceContext ctx = SelectedSteps.EditManager.EditContext;
                    if (ctx != null)
                    {
                        PropertyObject valObj = ctx.AsPropertyObject().Evaluate(mTabInfo.TextExpr);
                        displayString = valObj.GetValString("", 0);
                    }
                }
            }
            catch (COMException)
            {
                // This placeholder is non-empty, so an evaluation error is shown instead of
                // falling back to the step type name.
                displayString = "<ERROR EVALUATING TAB TEXT>";
            }

            if (String.IsNullOrEmpty(displayString))
            {
                StepType stepType = SelectedSteps.StepType;
                if (stepType != null)
                    displayString = stepType.Name;
            }
            if (String.IsNullOrEmpty(displayString))
                displayString = Translator.Translate("TYPE_TAB", "STEP_SETTINGS");

            return displayString;
        }

        #region ITestStandControl Members
        public IStepTypeEditPanelSpecification EditPanelSpecification
        {
            get { return this.mTabInfo; }
            // Creates the panel as soon as the specification is set. Any exception is displayed
            // and leaves the panel null while mTabInfo stays set, so OnStepSelectionChanged then
            // installs no panel.
            set
            {
                try
                {
                    this.mTabInfo = value;
                    this.mStepSettingsPanel = this.mTabInfo.CreatePanel();
                    this.mStepSettingsPanel.TSApplication = MainForm.GetMainForm();
                    AddSettingsPanel(this.mStepSettingsPanel);

                    this.mStepSettingsPanel.Initialize(this.Translator, this.TSControlData);
                }
                catch (Exception e)
                {
                    MainForm.DisplayException(e);
                    this.mStepSettingsPanel = null;
                }
            }
        }
        #endregion

        private void RefreshTab()
        {
            this.Tab.Appearance.Image = GetTabImage();
            this.Tab.Text = GetTabText();
        }

        #region BaseTabPageCtrl Overrides
        protected override void OnStepSelectionChanged()
        {
            RefreshTab();
            // Reassigns the panel on every selection change, after the tab text and image are
            // refreshed.
            this.SettingsPanel = this.mStepSettingsPanel;
            base.OnStepSelectionChanged();
        }
        #endregion
    }
}
