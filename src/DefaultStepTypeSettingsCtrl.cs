/*
 * Shows one button for each edit substep of the selected step that has no edit panel of its own,
 * and runs that substep when its button is clicked. GetSubSteps reads the step's edit-substep menu
 * structure into SubstepInformation records. RefreshContents rebuilds the buttons from those
 * records, and EnableEditButtons sets each button's enabled state and tooltip. A click calls
 * ExecuteEditSubstep, which begins an edit through the edit manager and executes the substep; if
 * the step changed, it records an ExecuteEditSubstepCommand holding clones of the step from before
 * and after the edit. The mHandlingClickEvent flag is shared by the click handler and
 * RefreshContents, so the buttons are not rebuilt while a substep runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	internal class DefaultStepTypeSettingsCtrl : TabPageContainerCtrlBase, IHelpSupport
    {
		#region Data Members

        /// <summary>
        /// True while EditStepButton_Click runs a substep. It makes further clicks return at once,
        /// and it stops RefreshContents from disposing the buttons, including the clicked one,
        /// during refreshes raised by the substep.
        /// </summary>
        bool mHandlingClickEvent;

		private TSFlowLayoutPanel mFlowLayoutPanel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
		#endregion

		#region Constructors
		public DefaultStepTypeSettingsCtrl() : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
		#endregion

		#region Methods
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
            // Only a selection or model change rebuilds the buttons, because the substep list
            // depends on which step is selected; other refresh reasons keep the existing buttons.
            if ((refreshReason & (RefreshReasons.StepSelectionChanged | RefreshReasons.ModelChanged)) != 0 && !this.mHandlingClickEvent)
            {
                // Disposing a WinForms control removes it from its parent's Controls collection,
                // so each pass shrinks the count until the loop ends.
                while (this.mFlowLayoutPanel.Controls.Count > 0)
                    this.mFlowLayoutPanel.Controls[0].Dispose();
                this.mFlowLayoutPanel.Controls.Clear();
                AddEditButtons();
            }
            // Runs on every refresh, so changes in read-only state or selection count update
            // buttons that were not rebuilt.
            EnableEditButtons();
		}

		public override void RefreshAppearance()
		{
			EnableEditButtons();
		}

        protected override void RegisterForGotoLocation()
        {
        }

        /// <summary>
        /// Adds buttons in menu order, leaving out the entry whose text equals the translated
        /// edit-code command caption.
        /// </summary>
        private void AddEditButtons()
        {
            List<SubstepInformation> substepsInfo = GetSubsteps();

            string editCodeCaption = Translator.Translate("EDIT_CODE", "TSUI_COMMANDS");

            foreach (SubstepInformation substepInfo in substepsInfo)
            {
                // The comparison is exact, and it works on text that GetSubSteps has already
                // stripped of mnemonics.
                if (substepInfo.ButtonText != editCodeCaption)
                    AddButton(substepInfo);
            }
        }

        #region IHelpSupport Members

        public string HelpFilePath
        {
          get
          {
            return String.Empty;
          }
        }

        public int HelpID
        {
          get
          {
            return 9214;
          }
        }

        #endregion

        #region Attributes
        /// <summary>
        /// substepIndex is a position in the filtered list from GetSubSteps, which excludes entries
        /// with an edit panel, so it is not necessarily the step's own SubstepIndex. An index
        /// outside the list makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public static void ExecuteEditSubstep(StepCollection selectedSteps, int substepIndex)
        {
            List<SubstepInformation> substepsInfo = GetSubSteps(selectedSteps);
            SubstepInformation substepInfo = substepsInfo[substepIndex];

            IUndoControl undoControl = new EditSubstepControl(substepInfo);

            ExecuteEditSubstep(undoControl, selectedSteps, substepInfo);
        }

        /// <summary>
        /// Begins an edit first. If BeginEdit fails and the substep does not support read-only use,
        /// nothing runs. Before executing, it captures the undo count, a clone of the step and the
        /// step's location within its sequence file, so that a command can later find the step and
        /// restore it.
        /// </summary>
        static void ExecuteEditSubstep(IUndoControl control, StepCollection selectedSteps, SubstepInformation substepInfo)
        {
            Step single = selectedSteps[0];

            // The substeps are only displayed when one step is selected, so we can use the first step
            bool beginEditSucceeded = selectedSteps.EditManager.BeginEdit(control);
            // Example: BeginEdit returns false and SupportsReadOnly is true, so the substep runs
            // with EditAsReadOnly set and no undo data is recorded.
            if (beginEditSucceeded || substepInfo.SupportsReadOnly)
            {
                single.EditAsReadOnly = !beginEditSucceeded;

                // Stash some stuff for use after the substep is executed
                UndoStack undoStack = selectedSteps.EditManager.FileHolder.Document.UndoStack;

                // The count taken before execution shows how many undo items the substep itself
                // pushes; a null stack counts as zero.
                int oldUndoCount = (undoStack == null) ? 0 : undoStack.UndoItems.Count;
                // This clone holds the step's state before the substep and becomes the command's
                // Undo state.
                PropertyObject clonedStep = PropertySpecifierBase.ClonePropertyObject(single as PropertyObject);
                PropertyObject sequenceFile = single.Sequence.SequenceFile as PropertyObject;
                // A location string relative to the sequence file, rather than the step object,
                // lets the command's Do and Undo find whichever object sits at that place later.
                string lookupString = single.AsPropertyObject().GetLocation(sequenceFile);

                bool changed = false;
                try
                {
                    SequenceFileDocument sequenceFileDocument = MainForm.GetMainForm().FindSequenceFileForm(single.Sequence.SequenceFile);

                    using (new DragonNet.WndPropertyPanel.AutoWMPaintReentrancyGuard())
                    {
                        // ExecuteSubstep returns whether the step changed; that result decides
                        // both the cache clear and whether a command is recorded.
                        changed = single.ExecuteSubstep(substepInfo.SubstepIndex, Type.Missing);
                        MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ViewType);
                    }
                }
                catch (COMException ex)
                {
                    MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ViewType);
                    MainForm.DisplayException(ex);
                }
                finally
                {
                    // Repaints the main form whether the substep succeeded or threw.
                    MainForm.GetMainForm().Refresh();
                }

                if (changed)
                    selectedSteps.ClearCachedData();  // Force a UI refresh   

                // Only an edit that BeginEdit actually started is ended here; a read-only run
                // skips this step.
                if (beginEditSucceeded)
                {
                    int newUndoCount = (undoStack == null) ? 0 : undoStack.UndoItems.Count;
                    if (undoStack != null && changed)
                    {
                        // We want to wrap the Undo items we just created in a command.  We want to replace the Undo
                        // data that the edit manager just created because part of the data needed to re-create a command
                        // after Undo is the state of the sequence file when the command was originally done.
                        DocumentStepSettingsEditManagerBase editManager = selectedSteps.EditManager as DocumentStepSettingsEditManagerBase;

                        // When the substep pushed undo items of its own, the edit manager's
                        // baseline change count moves to the newest item's post-edit count, so the
                        // command starts from the state those items left.
                        if (newUndoCount > oldUndoCount)
                            editManager.BeforeEditChangeCount = undoStack.UndoItems.TopItem.PostEditChangeCount;

                        // A second clone captures the step after the substep; the command uses it
                        // when redone.
                        PropertyObject changedStep = PropertySpecifierBase.ClonePropertyObject(single as PropertyObject);
                        ExecuteEditSubstepCommand command = new ExecuteEditSubstepCommand(sequenceFile, lookupString, clonedStep, changedStep);

                        COMException unused;
                        // The command's first Do only marks it as executed, because the step
                        // already holds the changed values.
                        editManager.ExecuteCommand(command, COMExceptionHandlingOption.None, out unused);
                        editManager.EndEdit();

                        // Touch up what will appear in the edit menu as undo location
                        IUndoItem undoItem = undoStack.UndoItems.TopItem;
                        // Merges the substep's own items and the new command into one undo entry
                        // named after the substep. Example: old count 3, new count 5 gives 5 - 3 +
                        // 1 = 3 top items, which are the two substep items plus the command.
                        undoStack.AggregateTopUndoItems(newUndoCount - oldUndoCount + 1, control.CommandDescription, undoItem.PreEditLocations, undoItem.PostEditLocations);
                    }
                    else
                    {
                        // With no change or no undo stack, the edit is ended without recording a
                        // command.
                        selectedSteps.EditManager.EndEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first selected step. It returns an empty list when StepType is null or
        /// the step has no edit-substep menu structure.
        /// </summary>
        public static List<SubstepInformation> GetSubSteps(StepCollection selectedSteps)
        {
            List<SubstepInformation> substepsInfo = new List<SubstepInformation>();

            StepType stepType = selectedSteps.StepType;
            if (stepType != null)
            {
                Step step = (Step)selectedSteps[0];

                PropertyObject editSubstepsStructure = step.GetEditSubstepMenuStructure();

                if (editSubstepsStructure != null)
                {
                    PropertyObject menuItems = editSubstepsStructure.GetPropertyObject("MenuItems", 0);

                    int numMenuItems = menuItems.GetNumElements();

                    for (int i = 0; i < numMenuItems; ++i)
                    {
                        PropertyObject menuItem = menuItems.GetPropertyObjectByOffset(i, 0);

                        string buttonText = menuItem.GetValString("Name", 0);
                        // The numeric value is cast to int, which drops any fractional part.
                        int substepIndex = (int)menuItem.GetValNumber("SubstepIndex", 0);
                        bool supportsReadOnly = menuItem.GetValBoolean("SupportsReadOnly", 0);

                        // Mnemonics are removed so the text works as a plain button label and can
                        // match the edit-code caption in AddEditButtons.
                        buttonText = MiscUtil.RemoveMnemonics(buttonText);

                        bool hasUI = menuItem.GetValBoolean("HasEditPanel", 0);
                        // Substeps that have their own edit panel are left out, so list positions
                        // can differ from SubstepIndex values.
                        if (!hasUI)
                            substepsInfo.Add(new SubstepInformation(substepIndex, supportsReadOnly, buttonText));
                    }
                }
            }

            return substepsInfo;
        }
        #endregion
        #endregion

        #region Operations
        private List<SubstepInformation> GetSubsteps()
        {
            return GetSubSteps(this.SelectedSteps);
        }

        /// <summary>
        /// Layout is suspended on both the panel and this control while the button is configured,
        /// then resumed once it is added.
        /// </summary>
        private void AddButton(SubstepInformation substepInfo)
		{
			TSButton editStepButton = new TSButton();

            this.mFlowLayoutPanel.SuspendLayout();
			SuspendLayout();

			// 
			// editStepButton
			// 
			editStepButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			editStepButton.Location = new System.Drawing.Point(10, 10);
			// The SubstepIndex suffix gives each button a distinct name.
			editStepButton.Name = "editStepButton" + substepInfo.SubstepIndex.ToString();
			editStepButton.Size = new System.Drawing.Size(88, 23);
			editStepButton.TabIndex = 0;
            editStepButton.Text = substepInfo.ButtonText;
			editStepButton.Click += new System.EventHandler(this.EditStepButton_Click);
			// The button is later passed to ExecuteEditSubstep as the undo control, so this text
			// becomes the undo entry's description.
			editStepButton.CommandDescription = substepInfo.ButtonText;

            // The width fits the measured caption plus 10 pixels; for example, a text width of
            // 78.4 gives 88.
            SizeF resizedSize = editStepButton.CreateGraphics().MeasureString(editStepButton.Text, editStepButton.Font);
            editStepButton.Width = (int)resizedSize.Width + 10;

            // The Tag carries the SubstepInformation that the click handler and EnableEditButtons
            // read back.
            editStepButton.Tag = substepInfo;

            this.mFlowLayoutPanel.Controls.Add(editStepButton);

            this.mFlowLayoutPanel.ResumeLayout(false);
            this.mFlowLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		private void EnableEditButtons()
		{
            foreach (Control button in this.mFlowLayoutPanel.Controls)
            {
                TSButton tsButton = button as TSButton;
                if (tsButton != null)
                {
                    SubstepInformation substepInfo = tsButton.Tag as SubstepInformation;
                    // it is disabled when the edit is readonly or multiple steps are selected
                    tsButton.Enabled = (this.SelectedSteps.Count == 1) && (substepInfo.SupportsReadOnly || !SelectedSteps.EditManager.ReadOnly);
                    // The count is checked first, so the multi-selection message wins when both
                    // conditions apply. With zero selected steps, the button is disabled and shows
                    // the read-only message.
                    tsButton.ToolTipText = tsButton.Enabled ? String.Empty : (this.SelectedSteps.Count > 1)
                                                ? Translator.Translate("EDIT_SUBSTEP_DISABLED_FOR_MULTI_SELECTION")
                                                : Translator.Translate("EDIT_SUBSTEP_DISABLED_FOR_READONLY");
                }
            }
		}
		#endregion
		#region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.mFlowLayoutPanel = (NationalInstruments.TestStand.SeqEdit.Support.TSFlowLayoutPanel)(new NationalInstruments.TestStand.SeqEdit.Support.TSFlowLayoutPanel(this.components));
            this.SuspendLayout();
            // 
            // mFlowLayoutPanel
            // 
            this.mFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(10);
            this.mFlowLayoutPanel.Name = "mFlowLayoutPanel";
            this.mFlowLayoutPanel.Padding = new System.Windows.Forms.Padding(10);
            this.mFlowLayoutPanel.Size = new System.Drawing.Size(752, 230);
            this.mFlowLayoutPanel.TabIndex = 10;
            // 
            // DefaultStepTypeSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mFlowLayoutPanel);
            this.Name = "DefaultStepTypeSettingsCtrl";
            this.ResourceStringCategory = "EDIT_SUBSTEP_PANEL";
            this.ResumeLayout(false);

        }
		#endregion

		#region Event Handlers
        /// <summary>
        /// Ignores clicks that arrive while a substep from an earlier click is still running.
        /// </summary>
        private void EditStepButton_Click(System.Object sender, System.EventArgs e)
        {
            if (this.mHandlingClickEvent)
                return;

            this.mHandlingClickEvent = true;

            try
            {
                // The casts expect a button created by AddButton, with its Tag set to a
                // SubstepInformation.
                TSButton sourceButton = (TSButton)sender;
                SubstepInformation substepInfo = (SubstepInformation)sourceButton.Tag;

                DefaultStepTypeSettingsCtrl.ExecuteEditSubstep(sourceButton, this.SelectedSteps, substepInfo);
            }
            finally
            {
                this.mHandlingClickEvent = false;
            }
        }

        #endregion

        #region Nested Classes
        /// <summary>
        /// Undo control for the static ExecuteEditSubstep path: it reports the substep's button
        /// text as the description and gives no undo location.
        /// </summary>
        private class EditSubstepControl : IUndoControl
        {
            SubstepInformation mSubstepInfo;

            public EditSubstepControl(SubstepInformation substepInfo)
            {
                this.mSubstepInfo = substepInfo;
            }

			#region IUndoControl Members

            public bool HasDistinctRedoLocation
            {
                get { return false; }
            }

            public LocationSpec GetUndoLocation()
            {
                return null;
            }

            public LocationSpec GetRedoLocation()
            {
				throw new Exception("The method or operation is not implemented.");
            }

            public string CommandDescription
            {
                get
                {
                    return this.mSubstepInfo.ButtonText;
                }
            }

			#endregion
		}
        #endregion
    }

    /// <summary>
    /// Immutable record of one edit substep: its index on the step, whether it can run on a
    /// read-only edit, and its caption without mnemonics.
    /// </summary>
    internal class SubstepInformation
    {
        int mSubstepIndex;
        bool mSupportsReadOnly;
        string mButtonText;

        public SubstepInformation(int substepIndex, bool supportsReadOnly, string buttonText)
        {
            mSubstepIndex = substepIndex;
            mSupportsReadOnly = supportsReadOnly;
            mButtonText = buttonText;
        }

        public int SubstepIndex
        {
            get
            {
                return mSubstepIndex;
            }
        }

        public bool SupportsReadOnly
        {
            get
            {
                return mSupportsReadOnly;
            }
        }

        public string ButtonText
        {
            get
            {
                return mButtonText;
            }
        }
    }

    /// <summary>
    /// Undoable record of a substep edit that stores whole-step snapshots from before and after,
    /// and swaps them into the step found by its location string.
    /// </summary>
    internal class ExecuteEditSubstepCommand : ICommand
    {
        PropertyObject mSequenceFile;
        string mStepLookupString;
        PropertyObject mStepBeforeEdit;
        PropertyObject mStepAfterEdit;
        bool mHasExecuted;

        public ExecuteEditSubstepCommand(PropertyObject sequenceFile, string stepLookupString, PropertyObject stepBeforeEdit, PropertyObject stepAfterEdit)
        {
            this.mSequenceFile = sequenceFile;
            this.mStepLookupString = stepLookupString;
            this.mStepBeforeEdit = stepBeforeEdit;
            this.mStepAfterEdit = stepAfterEdit;
        }

        #region ICommand Members

        public bool IncrementsChangeCount
        {
            get { return true; }
        }

        public bool ChangesStructure
        {
            get { return true; }
        }

        /// <summary>
        /// The first call follows the edit itself, so it only sets the flag. Later calls (redo)
        /// look up the step and replace it with the after-edit clone.
        /// </summary>
        public bool Do()
        {
            if (mHasExecuted)
            {
                PropertyObject stepToFix = this.mSequenceFile.GetPropertyObject(mStepLookupString, 0);
                PropertySpecifierBase.ReplacePropertyObject(stepToFix, this.mStepAfterEdit);
            }
            mHasExecuted = true;
            return true;
        }

        /// <summary>
        /// Restores the clone taken before the substep ran into whichever step now sits at the
        /// stored location.
        /// </summary>
        public void Undo()
        {
            PropertyObject stepToFix = this.mSequenceFile.GetPropertyObject(mStepLookupString, 0);
            PropertySpecifierBase.ReplacePropertyObject(stepToFix, this.mStepBeforeEdit);
        }

        #endregion
    }
}
