/*
 * Edits the looping settings of the selected steps: the loop type, whether iteration results are
 * recorded, and four loop expressions (init, increment, while, status). Initialize binds each
 * control to a step property, and RefreshContents reads the loop type string, works out an
 * effective type, and shows either a fixed-count or a pass/fail sub-control or the raw expression
 * editors. Committing a named loop type in the combo box writes matching expressions to the steps
 * and then refreshes. A named type stays effective only when the init/inc expressions tokenize to
 * exactly "RunState.LoopIndex = 0" and "RunState.LoopIndex += 1" and the while/status pair passes
 * that type's validator. Otherwise the type is treated as Custom and an error icon appears on the
 * combo box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    /// <summary>
    /// Loop tab of the step settings panel. Through IHelpSupport it reports a fixed help topic
    /// identifier.
    /// </summary>
    public class StepPropLoopSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
    {
        #region Construction

        /// <summary>
        /// Layout stays suspended while the designer controls are built and the scaling mode is
        /// set. ResumeLayout(false) turns layout back on without forcing an immediate layout pass.
        /// </summary>
        public StepPropLoopSettingsCtrl()
        {
            SuspendLayout();
            InitializeComponent();
            UpdateAutoScaleMode(new SizeF(6.0F, 13.0F), AutoScaleMode.Font);
            this.ResumeLayout(false);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The components container owns the error provider, which was constructed with it. It is
        /// released only on an explicit Dispose (disposing true), not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        // Required designer variable.
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropLoopSettingsCtrl));
            this.mLeftPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mLoopGroupBox = new NationalInstruments.TestStand.SeqEdit.Support.TSGroupBox();
            this.mFixedNumLoopsCtrl = new FixedNumLoopsCtrl();
            this.mPassFailCountLoopCtrl = new PassFailCountLoopCtrl();
            this.mRecordLoopResultCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.mLoopTypeComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mLoopTypeLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopStatusLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopStatusExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mLoopWhileLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopWhileExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mLoopIncLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopIncExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mLoopInitLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopInitExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mExprTableLayoutPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSTableLayoutPanel();
            this.mLoopStatusPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mLoopWhilePanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mLoopIncPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mLoopInitPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mTableLayoutPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSTableLayoutPanel();
            this.mLoopTypeErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
            this.mLeftPanel.SuspendLayout();
            this.mLoopGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopTypeComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopStatusExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopWhileExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopIncExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopInitExprTextBox)).BeginInit();
            this.mExprTableLayoutPanel.SuspendLayout();
            this.mLoopStatusPanel.SuspendLayout();
            this.mLoopWhilePanel.SuspendLayout();
            this.mLoopIncPanel.SuspendLayout();
            this.mLoopInitPanel.SuspendLayout();
            this.mTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mLeftPanel
            // 
            this.mLeftPanel.Controls.Add(this.mLoopGroupBox);
            this.mLeftPanel.Controls.Add(this.mRecordLoopResultCheckBox);
            this.mLeftPanel.Controls.Add(this.mLoopTypeComboBox);
            this.mLeftPanel.Controls.Add(this.mLoopTypeLabel);
            this.mLeftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLeftPanel.Location = new System.Drawing.Point(3, 3);
            this.mLeftPanel.Name = "mLeftPanel";
            this.mLeftPanel.Size = new System.Drawing.Size(234, 224);
            this.mLeftPanel.TabIndex = 0;
            // 
            // mLoopGroupBox
            // 
            this.mLoopGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopGroupBox.Controls.Add(this.mFixedNumLoopsCtrl);
            this.mLoopGroupBox.Controls.Add(this.mPassFailCountLoopCtrl);
            this.mLoopGroupBox.Location = new System.Drawing.Point(8, 70);
            this.mLoopGroupBox.Name = "mLoopGroupBox";
            this.mLoopGroupBox.Size = new System.Drawing.Size(210, 151);
            this.mLoopGroupBox.TabIndex = 3;
            this.mLoopGroupBox.TabStop = false;
            // 
            // mFixedNumLoopsCtrl
            // 
            this.mFixedNumLoopsCtrl.AutoScroll = true;
            this.mFixedNumLoopsCtrl.AutoScrollMinSize = new System.Drawing.Size(136, 100);
            this.mFixedNumLoopsCtrl.BackColor = System.Drawing.Color.Transparent;
            this.mFixedNumLoopsCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mFixedNumLoopsCtrl.Location = new System.Drawing.Point(3, 16);
            this.mFixedNumLoopsCtrl.Name = "mFixedNumLoopsCtrl";
            this.mFixedNumLoopsCtrl.Size = new System.Drawing.Size(204, 132);
            this.mFixedNumLoopsCtrl.TabIndex = 1;
            // 
            // mPassFailCountLoopCtrl
            // 
            this.mPassFailCountLoopCtrl.AutoScroll = true;
            this.mPassFailCountLoopCtrl.AutoScrollMinSize = new System.Drawing.Size(136, 100);
            this.mPassFailCountLoopCtrl.BackColor = System.Drawing.Color.Transparent;
            this.mPassFailCountLoopCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPassFailCountLoopCtrl.Location = new System.Drawing.Point(3, 16);
            this.mPassFailCountLoopCtrl.Name = "mPassFailCountLoopCtrl";
            this.mPassFailCountLoopCtrl.Size = new System.Drawing.Size(204, 132);
            this.mPassFailCountLoopCtrl.TabIndex = 0;
            // 
            // mRecordLoopResultCheckBox
            // 
            this.mRecordLoopResultCheckBox.CommandDescription = "CHANGE_RECORD_LOOP_RESULT";
            this.mRecordLoopResultCheckBox.Location = new System.Drawing.Point(8, 51);
            this.mRecordLoopResultCheckBox.Name = "mRecordLoopResultCheckBox";
            this.mRecordLoopResultCheckBox.Size = new System.Drawing.Size(156, 17);
            this.mRecordLoopResultCheckBox.TabIndex = 2;
            this.mRecordLoopResultCheckBox.Text = "RECORD_LOOP_RESULT";
            this.mRecordLoopResultCheckBox.UseVisualStyleBackColor = true;
            // 
            // mLoopTypeComboBox
            // 
            this.mLoopTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopTypeComboBox.CommandDescription = "CHANGE_LOOP_TYPE";
            this.mLoopTypeComboBox.Label = this.mLoopTypeLabel;
            this.mLoopTypeComboBox.Location = new System.Drawing.Point(8, 20);
            this.mLoopTypeComboBox.Name = "mLoopTypeComboBox";
            this.mLoopTypeComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopTypeComboBox.OcxState")));
            this.mLoopTypeComboBox.Size = new System.Drawing.Size(204, 19);
            this.mLoopTypeComboBox.TabIndex = 1;
            this.mLoopTypeComboBox.CommittedValue += new System.EventHandler(this.mLoopTypeComboBox_CommittedValue);
            // 
            // mLoopTypeLabel
            // 
            this.mLoopTypeLabel.Location = new System.Drawing.Point(8, 4);
            this.mLoopTypeLabel.Name = "mLoopTypeLabel";
            this.mLoopTypeLabel.Size = new System.Drawing.Size(70, 13);
            this.mLoopTypeLabel.TabIndex = 0;
            this.mLoopTypeLabel.Text = "LOOP_TYPE";
            // 
            // mLoopStatusLabel
            // 
            this.mLoopStatusLabel.Location = new System.Drawing.Point(-3, 0);
            this.mLoopStatusLabel.Name = "mLoopStatusLabel";
            this.mLoopStatusLabel.Size = new System.Drawing.Size(120, 13);
            this.mLoopStatusLabel.TabIndex = 5;
            this.mLoopStatusLabel.Text = "LOOP_STATUS_EXPR";
            // 
            // mLoopStatusExprTextBox
            // 
            this.mLoopStatusExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopStatusExprTextBox.CommandDescription = "CHANGE_LOOP_STATUS_EXPR";
            this.mLoopStatusExprTextBox.Label = this.mLoopStatusLabel;
            this.mLoopStatusExprTextBox.Location = new System.Drawing.Point(0, 16);
            this.mLoopStatusExprTextBox.Name = "mLoopStatusExprTextBox";
            this.mLoopStatusExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopStatusExprTextBox.OcxState")));
            this.mLoopStatusExprTextBox.Size = new System.Drawing.Size(348, 45);
            this.mLoopStatusExprTextBox.TabIndex = 3;
            // 
            // mLoopWhileLabel
            // 
            this.mLoopWhileLabel.Location = new System.Drawing.Point(-3, 0);
            this.mLoopWhileLabel.Name = "mLoopWhileLabel";
            this.mLoopWhileLabel.Size = new System.Drawing.Size(112, 13);
            this.mLoopWhileLabel.TabIndex = 4;
            this.mLoopWhileLabel.Text = "LOOP_WHILE_EXPR";
            // 
            // mLoopWhileExprTextBox
            // 
            this.mLoopWhileExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopWhileExprTextBox.CommandDescription = "CHANGE_LOOP_WHILE_EXPR";
            this.mLoopWhileExprTextBox.Label = this.mLoopWhileLabel;
            this.mLoopWhileExprTextBox.Location = new System.Drawing.Point(0, 16);
            this.mLoopWhileExprTextBox.Name = "mLoopWhileExprTextBox";
            this.mLoopWhileExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopWhileExprTextBox.OcxState")));
            this.mLoopWhileExprTextBox.Size = new System.Drawing.Size(348, 45);
            this.mLoopWhileExprTextBox.TabIndex = 2;
            // 
            // mLoopIncLabel
            // 
            this.mLoopIncLabel.Location = new System.Drawing.Point(-3, 0);
            this.mLoopIncLabel.Name = "mLoopIncLabel";
            this.mLoopIncLabel.Size = new System.Drawing.Size(95, 13);
            this.mLoopIncLabel.TabIndex = 6;
            this.mLoopIncLabel.Text = "LOOP_INC_EXPR";
            // 
            // mLoopIncExprTextBox
            // 
            this.mLoopIncExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopIncExprTextBox.CommandDescription = "CHANGE_LOOP_INC_EXPR";
            this.mLoopIncExprTextBox.Label = this.mLoopIncLabel;
            this.mLoopIncExprTextBox.Location = new System.Drawing.Point(0, 16);
            this.mLoopIncExprTextBox.Name = "mLoopIncExprTextBox";
            this.mLoopIncExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopIncExprTextBox.OcxState")));
            this.mLoopIncExprTextBox.Size = new System.Drawing.Size(348, 19);
            this.mLoopIncExprTextBox.TabIndex = 1;
            // 
            // mLoopInitLabel
            // 
            this.mLoopInitLabel.Location = new System.Drawing.Point(-1, 0);
            this.mLoopInitLabel.Name = "mLoopInitLabel";
            this.mLoopInitLabel.Size = new System.Drawing.Size(98, 13);
            this.mLoopInitLabel.TabIndex = 7;
            this.mLoopInitLabel.Text = "LOOP_INIT_EXPR";
            // 
            // mLoopInitExprTextBox
            // 
            this.mLoopInitExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLoopInitExprTextBox.CommandDescription = "CHANGE_LOOP_INIT_EXPR";
            this.mLoopInitExprTextBox.Label = this.mLoopInitLabel;
            this.mLoopInitExprTextBox.Location = new System.Drawing.Point(0, 16);
            this.mLoopInitExprTextBox.Name = "mLoopInitExprTextBox";
            this.mLoopInitExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopInitExprTextBox.OcxState")));
            this.mLoopInitExprTextBox.Size = new System.Drawing.Size(348, 19);
            this.mLoopInitExprTextBox.TabIndex = 0;
            this.mLoopInitExprTextBox.CommittedValue += new System.EventHandler(this.LoopInitExprTextBox_CommittedValue);
            // 
            // mExprTableLayoutPanel
            // 
            this.mExprTableLayoutPanel.ColumnCount = 1;
            this.mExprTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mExprTableLayoutPanel.Controls.Add(this.mLoopStatusPanel, 0, 3);
            this.mExprTableLayoutPanel.Controls.Add(this.mLoopWhilePanel, 0, 2);
            this.mExprTableLayoutPanel.Controls.Add(this.mLoopIncPanel, 0, 1);
            this.mExprTableLayoutPanel.Controls.Add(this.mLoopInitPanel, 0, 0);
            this.mExprTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mExprTableLayoutPanel.Location = new System.Drawing.Point(243, 3);
            this.mExprTableLayoutPanel.Name = "mExprTableLayoutPanel";
            this.mExprTableLayoutPanel.RowCount = 4;
            this.mExprTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 45F));
            this.mExprTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 45F));
            this.mExprTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.mExprTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.mExprTableLayoutPanel.Size = new System.Drawing.Size(354, 224);
            this.mExprTableLayoutPanel.TabIndex = 8;
            // 
            // mLoopStatusPanel
            // 
            this.mLoopStatusPanel.Controls.Add(this.mLoopStatusLabel);
            this.mLoopStatusPanel.Controls.Add(this.mLoopStatusExprTextBox);
            this.mLoopStatusPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLoopStatusPanel.Location = new System.Drawing.Point(3, 160);
            this.mLoopStatusPanel.Name = "mLoopStatusPanel";
            this.mLoopStatusPanel.Size = new System.Drawing.Size(348, 61);
            this.mLoopStatusPanel.TabIndex = 4;
            // 
            // mLoopWhilePanel
            // 
            this.mLoopWhilePanel.Controls.Add(this.mLoopWhileLabel);
            this.mLoopWhilePanel.Controls.Add(this.mLoopWhileExprTextBox);
            this.mLoopWhilePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLoopWhilePanel.Location = new System.Drawing.Point(3, 93);
            this.mLoopWhilePanel.Name = "mLoopWhilePanel";
            this.mLoopWhilePanel.Size = new System.Drawing.Size(348, 61);
            this.mLoopWhilePanel.TabIndex = 3;
            // 
            // mLoopIncPanel
            // 
            this.mLoopIncPanel.Controls.Add(this.mLoopIncLabel);
            this.mLoopIncPanel.Controls.Add(this.mLoopIncExprTextBox);
            this.mLoopIncPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLoopIncPanel.Location = new System.Drawing.Point(3, 48);
            this.mLoopIncPanel.Name = "mLoopIncPanel";
            this.mLoopIncPanel.Size = new System.Drawing.Size(348, 39);
            this.mLoopIncPanel.TabIndex = 2;
            // 
            // mLoopInitPanel
            // 
            this.mLoopInitPanel.Controls.Add(this.mLoopInitLabel);
            this.mLoopInitPanel.Controls.Add(this.mLoopInitExprTextBox);
            this.mLoopInitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLoopInitPanel.Location = new System.Drawing.Point(3, 3);
            this.mLoopInitPanel.Name = "mLoopInitPanel";
            this.mLoopInitPanel.Size = new System.Drawing.Size(348, 39);
            this.mLoopInitPanel.TabIndex = 1;
            // 
            // mTableLayoutPanel
            // 
            this.mTableLayoutPanel.ColumnCount = 2;
            this.mTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.mTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.mTableLayoutPanel.Controls.Add(this.mExprTableLayoutPanel, 1, 0);
            this.mTableLayoutPanel.Controls.Add(this.mLeftPanel, 0, 0);
            this.mTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mTableLayoutPanel.Name = "mTableLayoutPanel";
            this.mTableLayoutPanel.RowCount = 1;
            this.mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mTableLayoutPanel.Size = new System.Drawing.Size(600, 230);
            this.mTableLayoutPanel.TabIndex = 1;
            // 
            // mLoopTypeErrorProvider
            // 
            this.mLoopTypeErrorProvider.BlinkingRate = 250;
            this.mLoopTypeErrorProvider.ControlName = null;
            // 
            // StepPropLoopSettingsCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScrollMinSize = new System.Drawing.Size(600, 230);
            this.Controls.Add(this.mTableLayoutPanel);
            this.Name = "StepPropLoopSettingsCtrl";
            this.ResourceStringCategory = "STEP_LOOP_SETTINGS";
            this.mLeftPanel.ResumeLayout(false);
            this.mLeftPanel.PerformLayout();
            this.mLoopGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mLoopTypeComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopStatusExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopWhileExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopIncExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLoopInitExprTextBox)).EndInit();
            this.mExprTableLayoutPanel.ResumeLayout(false);
            this.mLoopStatusPanel.ResumeLayout(false);
            this.mLoopStatusPanel.PerformLayout();
            this.mLoopWhilePanel.ResumeLayout(false);
            this.mLoopWhilePanel.PerformLayout();
            this.mLoopIncPanel.ResumeLayout(false);
            this.mLoopIncPanel.PerformLayout();
            this.mLoopInitPanel.ResumeLayout(false);
            this.mLoopInitPanel.PerformLayout();
            this.mTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Initialization/Registration

        /// <summary>
        /// The base class initializes first. Then the combo box receives its list of loop types,
        /// and each editor is bound to a step property specifier, so later RefreshControlValue
        /// calls know which property to read.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            mLoopTypeComboBox.Initialize(EnumerationInfo.GetStepLoopTypes());

            mLoopTypeComboBox.PropertySpecifier = StepCollection.LoopTypeSpecifier;
            mRecordLoopResultCheckBox.PropertySpecifier = StepCollection.RecordLoopIterationResultsSpecifier;
            mLoopInitExprTextBox.PropertySpecifier = StepCollection.LoopInitExpressionSpecifier;
            mLoopIncExprTextBox.PropertySpecifier = StepCollection.LoopIncExpressionSpecifier;
            mLoopWhileExprTextBox.PropertySpecifier = StepCollection.LoopWhileExpressionSpecifier;
            mLoopStatusExprTextBox.PropertySpecifier = StepCollection.LoopStatusExpressionSpecifier;

            ((NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit)mLoopWhileExprTextBox).RequiredTypes = 1;
            ((NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit)mLoopStatusExprTextBox).RequiredTypes = 4;

            // Both sub-controls receive this control before any refresh calls SetDefaultValues or
            // RefreshFromSteps on them.
            mPassFailCountLoopCtrl.Initialize(this);
            mFixedNumLoopsCtrl.Initialize(this);

            // Zero padding puts the loop-type error icon right next to the combo box.
            mLoopTypeErrorProvider.SetIconPadding(mLoopTypeComboBox, 0);
        }

        /// <summary>
        /// The combo box and check box are always registered as goto targets. The four expression
        /// editors are registered with CanGotoLoopExprTextBox as a condition.
        /// </summary>
        protected override void RegisterForGotoLocation()
        {
            RegisterControlForGotoLocation(mLoopTypeComboBox);
            RegisterControlForGotoLocation(mRecordLoopResultCheckBox);
            RegisterControlForGotoLocation(mLoopInitExprTextBox, new PropertyLocationTable.BoolDelegate(CanGotoLoopExprTextBox));
            RegisterControlForGotoLocation(mLoopIncExprTextBox, new PropertyLocationTable.BoolDelegate(CanGotoLoopExprTextBox));
            RegisterControlForGotoLocation(mLoopWhileExprTextBox, new PropertyLocationTable.BoolDelegate(CanGotoLoopExprTextBox));
            RegisterControlForGotoLocation(mLoopStatusExprTextBox, new PropertyLocationTable.BoolDelegate(CanGotoLoopExprTextBox));
        }

        /// <summary>
        /// Returns true when the effective loop type is anything other than NoLooping, or when the
        /// station does not show hidden properties. Example: for a NoLooping step with
        /// ShowHiddenProperties on, both parts are false, so the result is false. That matches
        /// RefreshContents hiding the expression table for NoLooping.
        /// </summary>
        bool CanGotoLoopExprTextBox(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            bool useDisabledExpressions = (GetEffectiveLoopType(selectedSteps) != LoopType.NoLooping);
            return (useDisabledExpressions || !Engine.StationOptions.ShowHiddenProperties);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Only FixedNumLoops and PassFailCount can be downgraded, and only to Custom; NoLooping
        /// and Custom pass through unchanged. Example: if the property says "PassFailCount" but one
        /// step's init expression is "RunState.LoopIndex = 1", the simple-expression check fails
        /// and Custom is returned.
        /// </summary>
        LoopType GetEffectiveLoopType(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            // Get the loop type property.
            LoopType loopType = GetLoopTypeProperty(selectedSteps);

            LoopType effectiveLoopType = loopType;
            switch (loopType)
            {
                case LoopType.FixedNumLoops:
                    if (!StepsHaveValidFixedNumLoopExpressions(selectedSteps))
                    {
                        effectiveLoopType = LoopType.Custom;
                    }
                    break;
                case LoopType.PassFailCount:
                    if (!StepsHaveValidPassFailLoopExpressions(selectedSteps))
                    {
                        effectiveLoopType = LoopType.Custom;
                    }
                    break;
            }

            return effectiveLoopType;
        }

        /// <summary>
        /// Matches the property string case-insensitively against the four type names. Null or any
        /// unrecognized text maps to NoLooping, so the method never fails on an unknown value; it
        /// only throws if the accessor value is not a string.
        /// </summary>
        static LoopType GetLoopTypeProperty(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            LoopType result;
            string loopTypeProperty = (string)selectedSteps.LoopTypeAccessor.Value;
            if (MiscUtil.StringEqualsIgnoreCase(loopTypeProperty, "FixedNumLoops"))
            {
                result = LoopType.FixedNumLoops;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(loopTypeProperty, "PassFailCount"))
            {
                result = LoopType.PassFailCount;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(loopTypeProperty, "Custom"))
            {
                result = LoopType.Custom;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(loopTypeProperty, "NoLooping"))
            {
                result = LoopType.NoLooping;
            }
            else if (loopTypeProperty == null)
            {
                result = LoopType.NoLooping;
            }
            else
            {
                // Default to NoLooping.
                result = LoopType.NoLooping;
            }
            return result;
        }

        /// <summary>
        /// Overload that reads the loop type from this control's current selection.
        /// </summary>
        LoopType GetLoopTypeProperty()
        {
            return GetLoopTypeProperty(this.SelectedSteps);
        }

        /// <summary>
        /// Same result as the collection overload, with a side effect: it sets the combo box error
        /// whenever the stored type differs from the effective one. When the two agree, a null
        /// message is passed. RefreshContents relies on this, since it calls this overload first on
        /// every refresh.
        /// </summary>
        LoopType GetEffectiveLoopType()
        {
            // Get the loop type property.
            LoopType loopType = GetLoopTypeProperty(this.SelectedSteps);

            // Get the effective loop type.
            LoopType effectiveLoopType = GetEffectiveLoopType(this.SelectedSteps);

            // If LoopType is different from the loop type property, need to indicate as such in
            // mLoopTypeErrorProvider.
            string message = null;
            if (effectiveLoopType != loopType)
            {
                message = Translator.Translate("LOOP_TYPE_ERROR");
            }
            mLoopTypeErrorProvider.SetError(this.mLoopTypeComboBox, message, true);

            return effectiveLoopType;
        }

        /// <summary>
        /// Reloads all four expression editors from their bound step properties. It is public, so
        /// code outside this class can resync the editors after changing expressions directly.
        /// </summary>
        public void RefreshExpressionControlValues()
        {
            mLoopInitExprTextBox.RefreshControlValue();
            mLoopIncExprTextBox.RefreshControlValue();
            mLoopWhileExprTextBox.RefreshControlValue();
            mLoopStatusExprTextBox.RefreshControlValue();
        }

        #endregion

        #region Implementation of StepPropBaseSettingsCtrl

        /// <summary>
        /// Visibility follows the effective type, but editability follows the stored type. Example:
        /// stored FixedNumLoops with nonstandard expressions gives effective Custom. The expression
        /// table shows, the editors stay read-only because the stored type is not Custom, the group
        /// box is hidden, and the error icon is set.
        /// </summary>
        protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
        {
            LoopType effectiveLoopType = GetEffectiveLoopType();
            LoopType loopTypeProperty = this.GetLoopTypeProperty();
            bool loopExprEnabled = (effectiveLoopType != LoopType.NoLooping);
            bool customLoopExpr = (loopTypeProperty == LoopType.Custom);

            mExprTableLayoutPanel.Visible = loopExprEnabled;
            mRecordLoopResultCheckBox.Enabled = loopExprEnabled;

            mLoopInitExprTextBox.ReadOnly = !customLoopExpr;
            mLoopIncExprTextBox.ReadOnly = !customLoopExpr;
            mLoopWhileExprTextBox.ReadOnly = !customLoopExpr;
            mLoopStatusExprTextBox.ReadOnly = !customLoopExpr;

            bool fixedNumLoopsVisible = false;
            bool passFailCountLoopVisible = false;

            // RefreshReasons is a flag set, so the StepsChanged bit is tested by masking. When the
            // selection changes, both sub-controls are reset to defaults before one of them reads
            // the new steps.
            if ((refreshReason & StepSettingsPanel.RefreshReasons.StepsChanged) != 0)
            {
                mFixedNumLoopsCtrl.SetDefaultValues();
                mPassFailCountLoopCtrl.SetDefaultValues();
            }

            // Only the sub-control for the effective type reads from the steps. Custom and
            // NoLooping leave both flags false, which hides the whole group box.
            switch (effectiveLoopType)
            {
                case LoopType.FixedNumLoops:
                    fixedNumLoopsVisible = true;
                    mFixedNumLoopsCtrl.RefreshFromSteps();
                    break;
                case LoopType.PassFailCount:
                    passFailCountLoopVisible = true;
                    mPassFailCountLoopCtrl.RefreshFromSteps();
                    break;
            }

            mFixedNumLoopsCtrl.Visible = fixedNumLoopsVisible;
            mPassFailCountLoopCtrl.Visible = passFailCountLoopVisible;
            this.mLoopGroupBox.Visible = fixedNumLoopsVisible || passFailCountLoopVisible;

            // The cast uses "as", so an edit context that is not a PropertyObject gives the
            // editors a null Context.
            PropertyObject editContext = this.SelectedSteps.EditManager.EditContext as PropertyObject;
            this.mLoopInitExprTextBox.Context = editContext;
            this.mLoopIncExprTextBox.Context = editContext;
            this.mLoopWhileExprTextBox.Context = editContext;
            this.mLoopStatusExprTextBox.Context = editContext;

            // Values reload last, after ReadOnly flags and contexts have been set for this
            // refresh.
            mLoopTypeComboBox.RefreshControlValue();
            mRecordLoopResultCheckBox.RefreshControlValue();

            RefreshExpressionControlValues();
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Runs after the combo box has committed the new type, so GetLoopTypeProperty already
        /// returns the chosen value. Custom writes nothing and keeps whatever expressions the steps
        /// already hold.
        /// </summary>
        private void mLoopTypeComboBox_CommittedValue(object sender, EventArgs e)
        {
            LoopType loopTypeProperty = this.GetLoopTypeProperty();
            if (loopTypeProperty != LoopType.Custom)
            {
                // When a specific loop type is changed to, we may need to set some expressions.
                string loopInitExpr = null;
                string loopIncExpr = null;
                string loopWhileExpr = null;
                string loopStatusExpr = null;

                switch (loopTypeProperty)
                {
                    // Existing while/status expressions are kept if they already satisfy the
                    // fixed-count validator. Only otherwise are they replaced with the
                    // sub-control's current expressions. The init/inc pair is always set to the
                    // simple form.
                    case LoopType.FixedNumLoops:
                        {
                            if (!StepsHaveValidFixedNumLoopExpressions(this.SelectedSteps))
                            {
                                mFixedNumLoopsCtrl.GetExpressions(out loopWhileExpr, out loopStatusExpr);
                                this.SelectedSteps.LoopWhileExpressionAccessor.SetValue(loopWhileExpr);
                                this.SelectedSteps.LoopStatusExpressionAccessor.SetValue(loopStatusExpr);
                            }

                            GetSimpleInitAndIncExpressions(out loopInitExpr, out loopIncExpr);
                            break;
                        }
                    case LoopType.PassFailCount:
                        {
                            if (!StepsHaveValidPassFailLoopExpressions(this.SelectedSteps))
                            {
                                mPassFailCountLoopCtrl.GetExpressions(out loopWhileExpr, out loopStatusExpr);
                                this.SelectedSteps.LoopWhileExpressionAccessor.SetValue(loopWhileExpr);
                                this.SelectedSteps.LoopStatusExpressionAccessor.SetValue(loopStatusExpr);
                            }
                            GetSimpleInitAndIncExpressions(out loopInitExpr, out loopIncExpr);
                            break;
                        }
                    // All four expressions go back to their accessor defaults. While/status are
                    // written here, and init/inc are written after the switch.
                    case LoopType.NoLooping:
                        {
                            loopInitExpr = (string)this.SelectedSteps.LoopInitExpressionAccessor.DefaultValue;
                            loopIncExpr = (string)this.SelectedSteps.LoopIncExpressionAccessor.DefaultValue;
                            loopWhileExpr = (string)this.SelectedSteps.LoopWhileExpressionAccessor.DefaultValue;
                            loopStatusExpr = (string)this.SelectedSteps.LoopStatusExpressionAccessor.DefaultValue;
                            this.SelectedSteps.LoopWhileExpressionAccessor.SetValue(loopWhileExpr);
                            this.SelectedSteps.LoopStatusExpressionAccessor.SetValue(loopStatusExpr);
                            break;
                        }
                }

                // Every non-Custom case reaches this point, so the init and increment expressions
                // are written for all three.
                this.SelectedSteps.LoopInitExpressionAccessor.SetValue(loopInitExpr);
                this.SelectedSteps.LoopIncExpressionAccessor.SetValue(loopIncExpr);
            }

            // Re-runs the refresh so visibility, read-only state and the error icon follow the
            // newly written values.
            RefreshContents();
        }

        /// <summary>
        /// Both parts must hold, and &amp;&amp; skips the validator when init/inc are not simple.
        /// The validator pass iterates this.SelectedSteps, not the argument.
        /// </summary>
        bool StepsHaveValidPassFailLoopExpressions(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            return StepsHaveSimpleInitAndIncExpressions(selectedSteps) &&
                StepsHaveValidLoopExpressions(this.SelectedSteps, new LoopExpressionsDelegate(PassFailLoopExpressionsValidator.AreValidLoopExpressions));
        }

        /// <summary>
        /// Same structure as the pass/fail check, but with the fixed-count validator.
        /// </summary>
        bool StepsHaveValidFixedNumLoopExpressions(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            return StepsHaveSimpleInitAndIncExpressions(selectedSteps) &&
                StepsHaveValidLoopExpressions(this.SelectedSteps, new LoopExpressionsDelegate(FixedNumLoopExpressionsValidator.AreValidLoopExpressions));
        }

        /// <summary>
        /// One ExpressionWrapper per expression is reused for every step by resetting its Text. The
        /// first failing step ends the loop with false. An empty collection never enters the loop,
        /// so the result stays false and a named type is treated as Custom.
        /// </summary>
        bool StepsHaveSimpleInitAndIncExpressions(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps)
        {
            bool haveSimpleExpressions = false;
            ExpressionWrapper loopInitExpr = new ExpressionWrapper(Engine);
            ExpressionWrapper loopIncExpr = new ExpressionWrapper(Engine);
            foreach (NationalInstruments.TestStand.Interop.API.Step step in selectedSteps)
            {
                loopInitExpr.Text = step.LoopInitExpression;
                loopIncExpr.Text = step.LoopIncExpression;
                if (!AreSimpleInitAndIncExpressions(loopInitExpr, loopIncExpr))
                {
                    haveSimpleExpressions = false;
                    break;
                }
                haveSimpleExpressions = true;
            }

            return haveSimpleExpressions;
        }

        /// <summary>
        /// Uses the same reuse-and-break pattern as the init/inc check, applied to the while/status
        /// pair through the supplied validator. Because isValid starts false, an empty collection
        /// also yields false here.
        /// </summary>
        bool StepsHaveValidLoopExpressions(NationalInstruments.TestStand.SeqEdit.Support.StepCollection selectedSteps, LoopExpressionsDelegate loopExpressionsDelegate)
        {
            bool isValid = false;

            ExpressionWrapper loopWhileExpr = new ExpressionWrapper(Engine);
            ExpressionWrapper loopStatusExpr = new ExpressionWrapper(Engine);
            foreach (NationalInstruments.TestStand.Interop.API.Step step in selectedSteps)
            {
                loopWhileExpr.Text = step.LoopWhileExpression;
                loopStatusExpr.Text = step.LoopStatusExpression;
                if (!loopExpressionsDelegate(loopWhileExpr, loopStatusExpr))
                {
                    isValid = false;
                    break;
                }
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Compares tokens rather than text, so the match does not depend on the exact spelling of
        /// the string. The init expression must be exactly five tokens: RunState, dot, LoopIndex,
        /// assignment, and the number 0. The increment expression is checked only after that
        /// passes. It needs the same shape with += and the number 1, so "RunState.LoopIndex += 2"
        /// fails on the final constant check.
        /// </summary>
        static bool AreSimpleInitAndIncExpressions(ExpressionWrapper loopInitExpr, ExpressionWrapper loopIncExpr)
        {
            bool hasSimpleInitExpr =
                loopInitExpr.NumTokens == 5
                && loopInitExpr.IsTokenIdentifier(0, "RunState")
                && loopInitExpr.IsTokenCode(1, TokenCode.TokenDot)
                && loopInitExpr.IsTokenIdentifier(2, "LoopIndex")
                && loopInitExpr.IsTokenCode(3, TokenCode.TokenCode_Assignment)
                && loopInitExpr.IsTokenNumber(4)
                && loopInitExpr.GetNumberConstant(4) == 0.0;
            if (hasSimpleInitExpr)
            {
                bool hasSimpleIncExpr =
                    loopIncExpr.NumTokens == 5
                    && loopIncExpr.IsTokenIdentifier(0, "RunState")
                    && loopIncExpr.IsTokenCode(1, TokenCode.TokenDot)
                    && loopIncExpr.IsTokenIdentifier(2, "LoopIndex")
                    && loopIncExpr.IsTokenCode(3, TokenCode.TokenCode_PlusAssignment)
                    && loopIncExpr.IsTokenNumber(4)
                    && loopIncExpr.GetNumberConstant(4) == 1;
                return (hasSimpleIncExpr && hasSimpleInitExpr);
            }
            return false;
        }

        /// <summary>
        /// These are the exact texts that AreSimpleInitAndIncExpressions accepts. Writing them in
        /// the loop-type handler makes the steps pass the simple-expression check on the next
        /// refresh.
        /// </summary>
        static void GetSimpleInitAndIncExpressions(out string loopInitExpr, out string loopIncExpr)
        {
            loopInitExpr = "RunState.LoopIndex = 0";
            loopIncExpr = "RunState.LoopIndex += 1";
        }

        /// <summary>
        /// Only the init editor has this handler wired. Committing it re-evaluates the effective
        /// type, so the error icon and the visible sub-control update.
        /// </summary>
        private void LoopInitExprTextBox_CommittedValue(object sender, EventArgs e)
        {
            RefreshContents();
        }

        #endregion

        #region Private members

        /// <summary>
        /// Created and laid out in InitializeComponent.
        /// </summary>
        private TSLabel mLoopTypeLabel;
        private TSGroupBox mLoopGroupBox;
        private TSPanel mLeftPanel;
        private TSComboBox mLoopTypeComboBox;
        private TSExprTextBox mLoopStatusExprTextBox;
        private TSExprTextBox mLoopWhileExprTextBox;
        private TSExprTextBox mLoopIncExprTextBox;
        private TSExprTextBox mLoopInitExprTextBox;
        private TSLabel mLoopInitLabel;
        private TSLabel mLoopIncLabel;
        private TSLabel mLoopStatusLabel;
        private TSLabel mLoopWhileLabel;
        private PassFailCountLoopCtrl mPassFailCountLoopCtrl;
        private FixedNumLoopsCtrl mFixedNumLoopsCtrl;
        private TSPanel mLoopInitPanel;
        private TSTableLayoutPanel mExprTableLayoutPanel;
        private TSPanel mLoopIncPanel;
        private TSPanel mLoopWhilePanel;
        private TSPanel mLoopStatusPanel;
        private TSTableLayoutPanel mTableLayoutPanel;
        private TSErrorProvider mLoopTypeErrorProvider;
        private TSCheckBox mRecordLoopResultCheckBox;

        #endregion

        #region Nested types
        /// <summary>
        /// Internal form of the loop type property's string values, produced by
        /// GetLoopTypeProperty.
        /// </summary>
        private enum LoopType
        {
            NoLooping,
            FixedNumLoops,
            PassFailCount,
            Custom
        }

        /// <summary>
        /// Signature shared by the pass/fail and fixed-count validators, so
        /// StepsHaveValidLoopExpressions can run either one over every step.
        /// </summary>
        private delegate bool LoopExpressionsDelegate(ExpressionWrapper loopWhileExpr, ExpressionWrapper loopStatusExpr);
        #endregion

        #region IHelpSupport Members

        /// <summary>
        /// Always an empty string; only HelpID carries a value.
        /// </summary>
        public string HelpFilePath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Constant topic number returned for this tab.
        /// </summary>
        public int HelpID
        {
            get { return 9172; }
        }

        #endregion
    }
}
