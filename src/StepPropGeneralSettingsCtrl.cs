/*
 * Provides the General tab of a step settings editor, where the selected steps' name, type,
 * adapter, icon, description and comment are shown and edited. Initialize binds each control to a
 * step property through a StepCollection specifier and fills the icon list. RefreshContents then
 * rebuilds the adapter list, updates the default icon, reloads every control value and enables the
 * buttons. The change-type button builds a fresh context menu from the main form's menu manager.
 * Each entry in that menu is enabled only when the selection can take that step type, and picking
 * one sets the type and refreshes the whole owning step settings control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using static NationalInstruments.TestStand.TSUtils.MenuUtility;

namespace SeqEdit
{
	internal class StepPropGeneralSettingsCtrl : StepPropBaseSettingsCtrl
    , NationalInstruments.TestStand.TSUtils.IHelpSupport
	{
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mStepNameTextBox;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mStepNameTextBoxContainer;
        private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mStepIconComboBox;

        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepCommentLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mStepCommentTextBox;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mStepCommentTextBoxContainer;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepNameLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepIconLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mAdapterComboBox;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mStepDescriptionTextBox;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mStepDescriptionTextBoxContainer;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mStepTypeTextBox;
        private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mStepTypeTextBoxContainer;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepTypeLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepAdapterLabel;
        private System.ComponentModel.IContainer components;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mStepDescriptionLabel;

        private NationalInstruments.TestStand.SeqEdit.Support.TSButton mChangeStepTypeButton;
        private NationalInstruments.TestStand.SeqEdit.Support.TSButton mEditAttributesButton;
        /// <summary>
        /// Rebuilt on every click of the change-type button, and the previous instance is disposed
        /// first.
        /// </summary>
        private System.Windows.Forms.ContextMenu mChangeStepTypeContextMenu;

		#region Windows.Forms Designer Code

		public StepPropGeneralSettingsCtrl()
		{
            InitializeComponent();

		}

		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

            }
			base.Dispose(disposing);
		}

        /// <summary>
        /// Each text box sits at the same location and size as its TSTextBoxContainer, which holds
        /// it as ChildControl; only the containers and labels are added to Controls. The label and
        /// tooltip texts are key strings, paired with the ResourceStringCategory set near the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropGeneralSettingsCtrl));
            this.mStepNameLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mStepNameTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mStepNameTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mStepTypeLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mStepAdapterLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mAdapterComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mStepIconLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mStepDescriptionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mStepDescriptionTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mStepDescriptionLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mStepCommentLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mStepCommentTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mStepCommentTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mStepIconComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mStepTypeTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mStepTypeTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mChangeStepTypeContextMenu = new System.Windows.Forms.ContextMenu();
            this.mChangeStepTypeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mEditAttributesButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            ((System.ComponentModel.ISupportInitialize)(this.mAdapterComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStepIconComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mStepNameLabel
            // 
            this.mStepNameLabel.Location = new System.Drawing.Point(8, 5);
            this.mStepNameLabel.Name = "mStepNameLabel";
            this.mStepNameLabel.Size = new System.Drawing.Size(72, 13);
            this.mStepNameLabel.TabIndex = 0;
            this.mStepNameLabel.Text = "STEP_NAME";
            // 
            // mStepNameTextBox
            // 
            this.mStepNameTextBox.CommandDescription = "CHANGE_STEP_NAME";
            this.mStepNameTextBox.DisplayString = "";
            this.mStepNameTextBox.Label = this.mStepNameLabel;
            this.mStepNameTextBox.Location = new System.Drawing.Point(8, 21);
            this.mStepNameTextBox.MaxLength = 0;
            this.mStepNameTextBox.Name = "mStepNameTextBox";
            this.mStepNameTextBox.Size = new System.Drawing.Size(208, 20);
            this.mStepNameTextBox.TabIndex = 1;
            this.mStepNameTextBox.CommittedValue += new System.EventHandler(this.mStepNameTextBox_CommittedValue);
            // 
            // mStepNameTextBoxContainer
            // 
            this.mStepNameTextBoxContainer.ChildControl = this.mStepNameTextBox;
            this.mStepNameTextBoxContainer.Location = new System.Drawing.Point(8, 21);
            this.mStepNameTextBoxContainer.Name = "mStepNameTextBoxContainer";
            this.mStepNameTextBoxContainer.Size = new System.Drawing.Size(208, 20);
            this.mStepNameTextBoxContainer.TabIndex = 1;
            // 
            // mStepTypeLabel
            // 
            this.mStepTypeLabel.Location = new System.Drawing.Point(8, 53);
            this.mStepTypeLabel.Name = "mStepTypeLabel";
            this.mStepTypeLabel.Size = new System.Drawing.Size(69, 13);
            this.mStepTypeLabel.TabIndex = 2;
            this.mStepTypeLabel.Text = "STEP_TYPE";
            // 
            // mStepAdapterLabel
            // 
            this.mStepAdapterLabel.Location = new System.Drawing.Point(8, 101);
            this.mStepAdapterLabel.Name = "mStepAdapterLabel";
            this.mStepAdapterLabel.Size = new System.Drawing.Size(92, 13);
            this.mStepAdapterLabel.TabIndex = 5;
            this.mStepAdapterLabel.Text = "STEP_ADAPTER";
            // 
            // mAdapterComboBox
            // 
            this.mAdapterComboBox.CommandDescription = "CHANGE_STEP_ADAPTER";
            this.mAdapterComboBox.Label = this.mStepAdapterLabel;
            this.mAdapterComboBox.Location = new System.Drawing.Point(8, 117);
            this.mAdapterComboBox.Name = "mAdapterComboBox";
            this.mAdapterComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mAdapterComboBox.OcxState")));
            this.mAdapterComboBox.Size = new System.Drawing.Size(208, 19);
            this.mAdapterComboBox.TabIndex = 6;
            this.mAdapterComboBox.CommittedValue += new System.EventHandler(this.mAdapterComboBox_CommittedValue);
            // 
            // mStepIconLabel
            // 
            this.mStepIconLabel.Location = new System.Drawing.Point(8, 149);
            this.mStepIconLabel.Name = "mStepIconLabel";
            this.mStepIconLabel.Size = new System.Drawing.Size(67, 13);
            this.mStepIconLabel.TabIndex = 7;
            this.mStepIconLabel.Text = "STEP_ICON";
            // 
            // mStepDescriptionTextBox
            // 
            this.mStepDescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mStepDescriptionTextBox.DisplayString = "";
            this.mStepDescriptionTextBox.Label = this.mStepDescriptionLabel;
            this.mStepDescriptionTextBox.Location = new System.Drawing.Point(240, 21);
            this.mStepDescriptionTextBox.MaxLength = 0;
            this.mStepDescriptionTextBox.Multiline = true;
            this.mStepDescriptionTextBox.Name = "mStepDescriptionTextBox";
            this.mStepDescriptionTextBox.ReadOnly = true;
            this.mStepDescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.mStepDescriptionTextBox.Size = new System.Drawing.Size(352, 58);
            this.mStepDescriptionTextBox.TabIndex = 11;
            // 
            // mStepDescriptionTextBoxContainer
            // 
            this.mStepDescriptionTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mStepDescriptionTextBoxContainer.ChildControl = this.mStepDescriptionTextBox;
            this.mStepDescriptionTextBoxContainer.Location = new System.Drawing.Point(240, 21);
            this.mStepDescriptionTextBoxContainer.Name = "mStepDescriptionTextBoxContainer";
            this.mStepDescriptionTextBoxContainer.Size = new System.Drawing.Size(352, 58);
            this.mStepDescriptionTextBoxContainer.TabIndex = 11;
            // 
            // mStepDescriptionLabel
            // 
            this.mStepDescriptionLabel.Location = new System.Drawing.Point(240, 5);
            this.mStepDescriptionLabel.Name = "mStepDescriptionLabel";
            this.mStepDescriptionLabel.Size = new System.Drawing.Size(114, 13);
            this.mStepDescriptionLabel.TabIndex = 10;
            this.mStepDescriptionLabel.Text = "STEP_DESCRIPTION";
            // 
            // mStepCommentLabel
            // 
            this.mStepCommentLabel.Location = new System.Drawing.Point(240, 85);
            this.mStepCommentLabel.Name = "mStepCommentLabel";
            this.mStepCommentLabel.Size = new System.Drawing.Size(96, 13);
            this.mStepCommentLabel.TabIndex = 12;
            this.mStepCommentLabel.Text = "STEP_COMMENT";
            // 
            // mStepCommentTextBox
            // 
            this.mStepCommentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mStepCommentTextBox.CommandDescription = "CHANGE_STEP_COMMENT";
            this.mStepCommentTextBox.DisplayString = "";
            this.mStepCommentTextBox.Label = this.mStepCommentLabel;
            this.mStepCommentTextBox.Location = new System.Drawing.Point(240, 101);
            this.mStepCommentTextBox.MaxLength = 0;
            this.mStepCommentTextBox.Multiline = true;
            this.mStepCommentTextBox.Name = "mStepCommentTextBox";
            this.mStepCommentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.mStepCommentTextBox.Size = new System.Drawing.Size(352, 124);
            this.mStepCommentTextBox.TabIndex = 13;
            // 
            // mStepCommentTextBoxContainer
            // 
            this.mStepCommentTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mStepCommentTextBoxContainer.ChildControl = this.mStepCommentTextBox;
            this.mStepCommentTextBoxContainer.Location = new System.Drawing.Point(240, 101);
            this.mStepCommentTextBoxContainer.Name = "mStepCommentTextBoxContainer";
            this.mStepCommentTextBoxContainer.Size = new System.Drawing.Size(352, 124);
            this.mStepCommentTextBoxContainer.TabIndex = 13;
            // 
            // mStepIconComboBox
            // 
            this.mStepIconComboBox.CommandDescription = "CHANGE_STEP_ICON";
            this.mStepIconComboBox.Label = this.mStepIconLabel;
            this.mStepIconComboBox.Location = new System.Drawing.Point(8, 165);
            this.mStepIconComboBox.Name = "mStepIconComboBox";
            this.mStepIconComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mStepIconComboBox.OcxState")));
            this.mStepIconComboBox.Size = new System.Drawing.Size(208, 19);
            this.mStepIconComboBox.TabIndex = 8;
            // 
            // mStepTypeTextBox
            // 
            this.mStepTypeTextBox.CommandDescription = "CHANGE_STEP_TYPE";
            this.mStepTypeTextBox.DisplayString = "";
            this.mStepTypeTextBox.Label = this.mStepTypeLabel;
            this.mStepTypeTextBox.Location = new System.Drawing.Point(8, 69);
            this.mStepTypeTextBox.MaxLength = 0;
            this.mStepTypeTextBox.Name = "mStepTypeTextBox";
            this.mStepTypeTextBox.ReadOnly = true;
            this.mStepTypeTextBox.Size = new System.Drawing.Size(180, 20);
            this.mStepTypeTextBox.TabIndex = 3;
            // 
            // mStepTypeTextBoxContainer
            // 
            this.mStepTypeTextBoxContainer.ChildControl = this.mStepTypeTextBox;
            this.mStepTypeTextBoxContainer.Location = new System.Drawing.Point(8, 69);
            this.mStepTypeTextBoxContainer.Name = "mStepTypeTextBoxContainer";
            this.mStepTypeTextBoxContainer.Size = new System.Drawing.Size(180, 20);
            this.mStepTypeTextBoxContainer.TabIndex = 3;
            // 
            // mChangeStepTypeButton
            // 
            this.mChangeStepTypeButton.CommandDescription = "CHANGE_STEP_TYPE";
            this.mChangeStepTypeButton.Location = new System.Drawing.Point(191, 67);
            this.mChangeStepTypeButton.Name = "mChangeStepTypeButton";
            this.mChangeStepTypeButton.Size = new System.Drawing.Size(25, 24);
            this.mChangeStepTypeButton.TabIndex = 4;
            this.mChangeStepTypeButton.Text = "T";
            this.mChangeStepTypeButton.ToolTipText = "CHANGE_STEP_TYPE_TOOLTIP";
            this.mChangeStepTypeButton.UseVisualStyleBackColor = true;
            this.mChangeStepTypeButton.Click += new System.EventHandler(this.mChangeStepTypeButton_Click);
            // 
            // mEditAttributesButton
            // 
            this.mEditAttributesButton.CommandDescription = "EDIT_ATTRIBUTES";
            this.mEditAttributesButton.Location = new System.Drawing.Point(8, 198);
            this.mEditAttributesButton.Name = "mEditAttributesButton";
            this.mEditAttributesButton.Size = new System.Drawing.Size(25, 24);
            this.mEditAttributesButton.TabIndex = 9;
            this.mEditAttributesButton.Text = "A";
            this.mEditAttributesButton.ToolTipText = "EDIT_ATTRIBUTES_TOOLTIP";
            this.mEditAttributesButton.UseVisualStyleBackColor = true;
            this.mEditAttributesButton.Click += new System.EventHandler(this.mEditAttributesButton_Click);
            // 
            // StepPropGeneralSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScrollMinSize = new System.Drawing.Size(350, 0);
            this.Controls.Add(this.mEditAttributesButton);
            this.Controls.Add(this.mChangeStepTypeButton);
            this.Controls.Add(this.mStepDescriptionLabel);
            this.Controls.Add(this.mStepTypeTextBoxContainer);
            this.Controls.Add(this.mStepIconComboBox);
            this.Controls.Add(this.mStepCommentTextBoxContainer);
            this.Controls.Add(this.mStepCommentLabel);
            this.Controls.Add(this.mStepDescriptionTextBoxContainer);
            this.Controls.Add(this.mStepIconLabel);
            this.Controls.Add(this.mAdapterComboBox);
            this.Controls.Add(this.mStepAdapterLabel);
            this.Controls.Add(this.mStepTypeLabel);
            this.Controls.Add(this.mStepNameTextBoxContainer);
            this.Controls.Add(this.mStepNameLabel);
            this.Name = "StepPropGeneralSettingsCtrl";
            this.ResourceStringCategory = "STEP_GENERAL_SETTINGS";
            ((System.ComponentModel.ISupportInitialize)(this.mAdapterComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStepIconComboBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// The placeholder letters on the two buttons are replaced by images from the shared
        /// TSImages list before base.Initialize runs.
        /// </summary>
        protected override void Initialize()
        {
            // Remove the text in the buttons
            this.mChangeStepTypeButton.Text = "";
            this.mChangeStepTypeButton.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["typedef.ico"];
            this.mEditAttributesButton.Text = "";
            this.mEditAttributesButton.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["ni_Attributes.ico"];

            base.Initialize();

            System.Windows.Forms.ImageList iconList = NationalInstruments.TestStand.TSUtils.TSImages.ImageList;
            int iconCount = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Count;
            // Capacity is one more than the image count because of the default entry inserted
            // after the sort.
            System.Collections.Generic.List<TSComboBoxItem> iconItems = new System.Collections.Generic.List<TSComboBoxItem>(iconCount + 1);
            string DefaultIconLabel = this.Translator.Translate("STEP_DEFAULT_ICON");

            // Each icon item carries its image index as its value. For example, keys "b.ico" at 0
            // and "a.ico" at 1 sort to [a(1), b(0)], then become [default, a, b].
            for (int iIcon = 0; iIcon < iconCount; iIcon++)
            {
                string iconName = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Keys[iIcon];
                iconItems.Add(new TSComboBoxItem(iconName, iIcon));
            }
            iconItems.Sort(new TSComboBoxItemTextComparer());
            // The default entry is inserted after sorting so it always stays at index 0, where
            // RefreshDefaultIcon looks for it; its value is an empty string rather than an index.
            iconItems.Insert(0, new TSComboBoxItem(DefaultIconLabel, (object)string.Empty));

            this.mStepIconComboBox.ImageList = iconList;
            this.mStepIconComboBox.Initialize(iconItems);
            
            this.mAdapterComboBox.ImageList = iconList;
            
            // The step type box shows the Name property of a StepType value instead of the object
            // itself.
            this.mStepTypeTextBox.PropertyType = typeof(NationalInstruments.TestStand.Interop.API.StepType);
            this.mStepTypeTextBox.DisplayProperty = "Name";

            // These specifiers tie each control to a step property; the RefreshControlValue calls
            // in RefreshContents read through them.
            this.mStepNameTextBox.PropertySpecifier = StepCollection.NameSpecifier;
            this.mStepIconComboBox.PropertySpecifier = StepCollection.IconNamePropSpecifier;
            this.mStepCommentTextBox.PropertySpecifier = StepCollection.CommentSpecifier;
            this.mStepDescriptionTextBox.PropertySpecifier = StepCollection.DescriptionSpecifier;
            this.mStepTypeTextBox.PropertySpecifier = StepCollection.StepTypeSpecifier;
            this.mAdapterComboBox.PropertySpecifier = StepCollection.AdapterSpecifier;
        }

        /// <summary>
        /// Only the icon, name and comment controls are registered for go-to-location.
        /// </summary>
        protected override void RegisterForGotoLocation()
        {
            RegisterControlForGotoLocation(this.mStepIconComboBox);
            RegisterControlForGotoLocation(this.mStepNameTextBox);
            RegisterControlForGotoLocation(this.mStepCommentTextBox);
        }

		private TSControlData TSControlData
		{
			get
			{
				return TestStandData as TSControlData;
			}
		}

		/// <summary>
		/// Reaches the owning step settings control through the TestStand data, which must be a
		/// TSControlData for this to return anything.
		/// </summary>
		private StepSettingsCtrl StepSettingsCtrl
		{
			get
			{
				TSControlData control = TSControlData;
				return control.StepSettingsControl;
			}
		}

        /// <summary>
        /// The list is cleared and rebuilt on every refresh, in engine order. An adapter is listed
        /// when it is the selection's current adapter, even if hidden or not allowed, or when it is
        /// visible and every selected step can change to it. For example, engine adapters [A
        /// hidden, B current, C visible and allowed] give [B, C].
        /// </summary>
        private void InitializeAdapterCombobox()
        {
            this.mAdapterComboBox.Items.Clear();
            int iItemCount = 0;
            int numAdapters = this.Engine.NumAdapters;
            for (int iAdapter = 0; iAdapter < numAdapters; iAdapter++)
            {
                NationalInstruments.TestStand.Interop.API.Adapter adapter = this.Engine.GetAdapter(iAdapter);
                string displayName = adapter.DisplayName;
                string keyName = adapter.KeyName;
                int iconIndex = adapter.SmallIconIndex;

                if ((adapter == this.SelectedSteps.Adapter) || (!adapter.Hidden && this.CanChangeAdapter(keyName)))
                {
                    this.mAdapterComboBox.Items.InsertItem(iItemCount, new TSComboBoxItem(displayName, adapter, iconIndex));
                    iItemCount++;
                }
            }
        }

        /// <summary>
        /// Stops at the first step that refuses the adapter; an empty selection yields true.
        /// </summary>
        private bool CanChangeAdapter(string newAdapterKeyName)
        {
            foreach (NationalInstruments.TestStand.Interop.API.Step step in this.SelectedSteps)
            {
                if (!step.CanChangeAdapter(newAdapterKeyName))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A name that does not resolve to a StepType passes null to the invoker. Any result other
        /// than a non-null true counts as false.
        /// </summary>
        private bool CanChangeStepType( string stepTypeName)
        {
            NationalInstruments.TestStand.Interop.API.PropertyObject typeDef = this.Engine.GetTypeDefinition(stepTypeName);
            NationalInstruments.TestStand.Interop.API.StepType stepType = typeDef as NationalInstruments.TestStand.Interop.API.StepType;

            object result = SelectedSteps.CanChangeStepTypeInvoker.Invoke( new object[] { stepType});
            return (result != null) && ((bool)result);
        }

        /// <summary>
        /// The adapter list is rebuilt before the adapter combo reloads its value, so the current
        /// adapter is present to be selected.
        /// </summary>
        protected override void RefreshContents(NationalInstruments.TestStand.SeqEdit.Support.StepSettingsPanel.RefreshReasons refreshReason)
        {
            InitializeAdapterCombobox();
            RefreshDefaultIcon();

            this.mStepIconComboBox.RefreshControlValue();
            this.mStepNameTextBox.RefreshControlValue();
            this.mStepCommentTextBox.RefreshControlValue();
            this.mStepDescriptionTextBox.RefreshControlValue();
            this.mStepTypeTextBox.RefreshControlValue();
            this.mAdapterComboBox.RefreshControlValue();

            // The change-type button needs an editable step type and a not-editable flag that can
            // be read and is false. If the flag cannot be read, the button stays disabled.
            bool bEnable = this.SelectedSteps.StepTypeAccessor.IsEditable;
            if (bEnable)
            {
                bool bLocked;
                bEnable = this.SelectedSteps.NotEditableFlagAccessor.TryGetValue<bool>(out bLocked) && !bLocked;
            }
            this.mChangeStepTypeButton.Enabled = bEnable;
            // Attributes can be edited only with exactly one step selected.
            this.mEditAttributesButton.Enabled = this.SelectedSteps.Count == 1;
        }
        
        /// <summary>
        /// Item 0 is the default entry from Initialize; its image follows the selection's adapter
        /// icon with the step type suffix. Refresh redraws the combo so the new image shows.
        /// </summary>
        private void RefreshDefaultIcon()
        {
            TSComboBoxItem defaultIconItem = this.mStepIconComboBox.Items[0] as TSComboBoxItem;
            defaultIconItem.ImageIndex = NationalInstruments.TestStand.TSUtils.MiscUtil.GetAdapterSmallIconIndexWithStepTypeSuffix(this.SelectedSteps);
            this.mStepIconComboBox.Refresh();
        }

        /// <summary>
        /// A committed adapter change refreshes the whole owning step settings control, not just
        /// this panel.
        /// </summary>
        private void mAdapterComboBox_CommittedValue(object sender, System.EventArgs e)
        {
            this.StepSettingsCtrl.RefreshContents();
        }

        private void mChangeStepTypeButton_Click(object sender, System.EventArgs e)
        {
            ContextMenu cm = GetChangeStepTypeContextMenu();
            // Shows the menu at the button's top-left corner.
            cm.Show(this.mChangeStepTypeButton, new System.Drawing.Point(0, 0));
            
        }

        /// <summary>
        /// The sender is expected to be a DotNetInsertStepMenuItem. A type name that does not
        /// resolve to a StepType leaves the step unchanged.
        /// </summary>
        private void StepTypeMenuItem_Click(object sender, System.EventArgs e)
        {
            DotNetInsertStepMenuItem menuItemFromCall = sender as DotNetInsertStepMenuItem;
            NationalInstruments.TestStand.Interop.API.PropertyObject typeDef = this.Engine.GetTypeDefinition(menuItemFromCall.TypeName);
            NationalInstruments.TestStand.Interop.API.StepType stepType = typeDef as NationalInstruments.TestStand.Interop.API.StepType;

            if (stepType != null)
            {
                // The type text box is passed as the control the change came from, then the whole
                // settings control is refreshed.
                this.SelectedSteps.StepTypeAccessor.SetValue(stepType, this.mStepTypeTextBox);
                this.StepSettingsCtrl.RefreshContents();
            }
        }

        /// <summary>
        /// Descends recursively into submenus. Leaf DotNetInsertStepMenuItem entries are enabled
        /// per CanChangeStepType, and other leaves keep their state.
        /// </summary>
        private void EnableChangeStepTypeMenuItems(System.Windows.Forms.MenuItem subMenuItem)
        {
            foreach (System.Windows.Forms.MenuItem menuItem in subMenuItem.MenuItems)
            {
                if (menuItem.MenuItems.Count > 0)
                {
                    EnableChangeStepTypeMenuItems(menuItem);
                }
                else
                {
                    DotNetInsertStepMenuItem insertStepMenuItemFromCall = menuItem as DotNetInsertStepMenuItem;
                    if (insertStepMenuItemFromCall != null)
                    {
                        menuItem.Enabled = this.CanChangeStepType(insertStepMenuItemFromCall.TypeName);                     
                    }
                }
            }
        }

        private System.Windows.Forms.ContextMenu GetChangeStepTypeContextMenu()
        {
            NationalInstruments.TestStand.Interop.API.Adapter stepAdapter = SelectedSteps.Adapter;
            // Without an adapter the index is -1, so no icon is passed to the menu manager.
            int stepAdapterIconIndex = stepAdapter == null ? -1 : stepAdapter.SmallIconIndex;
            System.Drawing.Icon stepAdapterIcon = (stepAdapterIconIndex == -1) ? null : NationalInstruments.TestStand.TSUtils.TSImages.ImageToIcon(NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images[stepAdapterIconIndex]);

            System.Windows.Forms.MenuItem menuItem = MainForm.GetMainForm().mMenuManager.CreateDotNetInsertStepMenuItems(this.SelectedSteps.EditManager.FileHolder.FileObject, StepTypeMenuItem_Click, stepAdapterIcon);
            if (stepAdapterIcon != null)
            {
                // The temporary icon is disposed once the menu items have been created.
                stepAdapterIcon.Dispose();
            }
            this.EnableChangeStepTypeMenuItems(menuItem);
            if (mChangeStepTypeContextMenu != null)
            {
                mChangeStepTypeContextMenu.Dispose();
                mChangeStepTypeContextMenu = null;
            }
            mChangeStepTypeContextMenu = new System.Windows.Forms.ContextMenu();
            // The generated root's submenu items are copied to an array, added to the new context
            // menu, and then the root item is disposed.
            System.Windows.Forms.MenuItem[] subMenuItems = new System.Windows.Forms.MenuItem[menuItem.MenuItems.Count];

            menuItem.MenuItems.CopyTo(subMenuItems, 0);
            mChangeStepTypeContextMenu.MenuItems.AddRange(subMenuItems);
            menuItem.Dispose();

            return mChangeStepTypeContextMenu;
        }

        /// <summary>
        /// Committing a new name updates the pane caption through the owning settings control.
        /// </summary>
        private void mStepNameTextBox_CommittedValue(object sender, System.EventArgs e)
        {
            this.StepSettingsCtrl.UpdatePaneCaption();
        }
        #region IHelpSupport Members

        public string HelpFilePath
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns a fixed help ID, while HelpFilePath is always empty.
        /// </summary>
        public int HelpID
        {
            get
            {
                return 9170;
            }
        }

        private void mEditAttributesButton_Click(object sender, System.EventArgs e)
        {
            if (this.SelectedSteps.EditManager.ReadOnly)
            {
                // Editing attributes is an exception to the read-only file rule
                // because we don't want to save them there. This opens the dialog
                // in Read-Only mode so that the user can viewatributes in a
                // read-only file.
                NationalInstruments.TestStand.Interop.API.PropertyObject psObject = this.SelectedSteps[0].AsPropertyObject();
                psObject.DisplayAttributesDialog("", this.SelectedSteps.EditManager.FileHolder.FileObject, 131072);
            }
            else
            {
                // For writable files the dialog runs through a modifying method invoker with
                // RollbackMethodOnError, so a failure rolls back the change. Its arguments match
                // the read-only call except that the flag is 0 instead of 131072.
                NationalInstruments.TestStand.SeqEdit.Support.IModifyingMethodSpecifier specifier = new NationalInstruments.TestStand.SeqEdit.Support.DisplayAttributesDialogMethodSpecifier(Engine);
                NationalInstruments.TestStand.SeqEdit.Support.ModifyingMethodInvoker accessor = this.SelectedSteps.GetModifyingMethodInvoker(specifier);
                accessor.InvokeEx(this.mEditAttributesButton, NationalInstruments.TestStand.SeqEdit.Support.COMExceptionHandlingOption.RollbackMethodOnError, new object[] { "", (this.SelectedSteps.EditManager.FileHolder.FileObject), 0 });

            }
        }
        #endregion
    }
}
